namespace ZentaVio.Business
{
    //05.FutureSeries
    //Category,AgencySymbol,StandardSymbol/Symbol1/Symbol2,ExpireDate,LotSize,Seed,SmartSeedLotSize
    //1,FITX,TX Futures Trade Series,FITX,201302,1,2
    //1,FXM,Mini-TX Futures Trade Series,FXM,201301,1
    //2,FITM,TX Futures Trade Series : ｒｅａｄｙ,FITX,TX,201302,1,2
    //2,FJJF,TE Futures Trade Series : ｒｅａｄｙ,FJEF,TE,201302,1,1,1
    //2,FJWF,TF Futures Trade Series : ｒｅａｄｙ,FJEF,TF,201302,1,1,1    

    public class DJTFEFutures
    {
        public int Kind = 0;
        public string Agsy = string.Empty;                  //查詢需要他當關鍵字查詢
        public int Agls = 0;                                //查詢需要他當關鍵字查詢
        /// <summary>
        /// Symb is never initialised, so it stays null until it is set.
        /// </summary>
        public string Symb;                                 //檔代號有重複値
        public string Symbol1 = string.Empty;               //檔代號有重複値
        public string Symbol2 = string.Empty;               //檔代號有重複値
        public int Exdt = 0;                                //檔代號有重複値
        public int Losh = 0;
        public int Seed = 0;
        public int Sels = 0;
        public string Sesy = string.Empty;
    }
}
