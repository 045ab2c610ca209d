/*
 * Defines the numeric codes that classify real-time symbols and tick records: a symbol type, a
 * symbol subtype and a tick identifier. The enums hold only constants, so nothing checks them at
 * run time. Many members take an implicit value, one more than the member before, so a member's
 * position fixes its number. RTSymbolSubType reuses numbers across its groups, so a subtype value
 * alone does not name a single member.
 */
#region Using Directives


#endregion // Using Directives

namespace DAQEngineComm.RT {
    #region Enumerations

    //=========================================================================
    //subtype
    public enum RTSymbolSubType
    {
        /// <summary>
        /// Groups share values. For example, 6 is both SST_TSE_overseas and SST_TFO_Index, and six
        /// names equal 1. C# allows this, but testing against one name also matches the others, and
        /// Enum.ToString on a shared value may return any of the names that share it.
        /// </summary>
        SST_TSE_Normal = 0,
        SST_TSE_ETF = 1,
        SST_TSE_Warrant = 2,
        SST_TSE_Fund = 3,
        SST_TSE_Change = 4,
        SST_TSE_Special = 5,
        SST_TSE_overseas = 6,  //special stock for overseas user, no 5-best

        //tfx is fastindex's subtype
        SST_TFO_Index = 6,   //tfx
        SST_TFO_Stock = 7,   //tfx
        SST_TFO_StockM = 1,   //tfx
        SST_TFO_SPOT_VIX = 1,

        //nowait is fastalert's subtype
        SST_Alert_Red = 0,
        SST_Alert_Green = 1,
        SST_Alert_White = 2,
        SST_Normal_Best5 = 0,

        SST_Normal_NoBest5 = 1,
        SST_Normal_CN = 1,
        SST_Normal_HK = 2,
        SST_Normal_JP = 3,
        SST_Normal_KS = 4,
        SST_Normal_US = 5,
        /// <summary>
        /// In the CN, JP, KS and US groups the hundreds digit equals the matching SST_Normal_
        /// value. For example, SST_CN_BOND 102 has hundreds digit 1, which is SST_Normal_CN.
        /// </summary>
        SST_CN_TRUST = 101,
        SST_CN_BOND = 102,
        SST_CN_ETF = 103,
        SST_CN_WARRANT = 107,
        SST_HK_BOND = 201,
        SST_HK_BWRT = 202,
        SST_HK_TRUST = 203,
        SST_HK_WARRANT = 204,
        SST_HK_ETF = 205,
        /// <summary>
        /// These four take 301 to 304, the same values as SST_JP_BOND through SST_JP_WARRANT. A
        /// value of 302 is both SST_HK_TFX_STOCK and SST_JP_BWRT, and a switch cannot have case
        /// labels for both.
        /// </summary>
        SST_HK_TFX_INDEX = 301,
        SST_HK_TFX_STOCK = 302,
        SST_HK_TFO_INDEX = 303,
        SST_HK_TFO_STOCK = 304,
        SST_JP_BOND = 301,
        SST_JP_BWRT = 302,
        SST_JP_TRUST = 303,
        SST_JP_WARRANT = 304,
        SST_JP_ETF = 305,
        SST_KS_BOND = 401,
        SST_KS_BWRT = 402,
        SST_KS_TRUST = 403,
        SST_KS_WARRANT = 404,
        SST_KS_ETF = 405,
        SST_US_PREFERRED_STOCK = 501,
        SST_US_EQUITY = 502,
        SST_US_TRUST = 503,
        SST_US_WARRANT = 504,
        SST_US_ETF = 505,
        SST_TE_TRUST = 601,
        SST_TE_GOLD = 602,

    }

    //=========================================================================
    //type
    public enum RTSymbolType
    {
        /// <summary>
        /// Counting up from 0x01, ST_TSEMARKET is 2 and ST_USFUTURE is 43. Inserting a member in
        /// this run renumbers every member after it.
        /// </summary>
        ST_TSESTOCK = 0x01,           //櫃買個股
        ST_TSEMARKET,                 //櫃買大盤
        ST_TSEINDEX,                  //櫃買類股
        ST_TSEDJINDEX,                //類股指標
        ST_TSEFASTINDEX,              //類股快顯指標
        ST_TFXFUTURE,                 //期貨
        ST_TFXFUTURESPOT,             //現貨指標
        ST_TFXMARKET,                 //期貨風向球
        ST_TFXOPT,                    //選擇權
        ST_TFXOPTSPOT,                //選擇權現貨
        ST_EMGMARKET,
        ST_EMGSTOCK,
        ST_SGXFUTURE,                 //新加坡期貨
        ST_SGXFUTURESPOT,             //新加坡期貨現貨
        ST_INDEX,                     //上市
        ST_STOCK,
        ST_FOREX,
        ST_FUTURE,
        ST_FUTURESPOT,
        ST_FS,
        ST_ALERT,
        ST_SLIST,
        ST_TFXCLAUSE,                 //期貨承攬
        ST_TFXOPTCLAUSE,              //選擇權承攬
        ST_FIXPAGE,
        ST_BMINDEX,
        ST_BMSTOCK,
        ST_INVISIABLE,
        ST_PTrade,
        ST_Time,
        ST_TDCRATE,
        ST_TDCISSUE,
        ST_LV21200,
        ST_LV21300,
        ST_LV21400,
        ST_LV21500,
        ST_ALERT_WARRANT,
        ST_ALERT_STOCK,
        ST_SLIST_STOCK,
        ST_TFX_BLOCKTRADE,
        ST_TFO_BLOCKTRADE,
        ST_TSECALC,
        ST_USFUTURE,                 //New Interface 2018/11

        /// <summary>
        /// The explicit values leave 44 to 49 and 51 to 99 unassigned.
        /// </summary>
        ST_EconomicIndex = 50,        //hk economic index, FRED contribute

        ST_HTMLData = 100,       // HTMLArticle
    };

    //=========================================================================
    //ticks
    public enum RTTickID
    {
        /// <summary>
        /// Counting on from PRICE gives LIST 10, FASTIDX 11 and FASTUPDOWNVOLUME 18.
        /// </summary>
        PRICE = 1,
        BIDASK,
        BIDASKARRAY,
        INOUT,
        INOUTVOLUME,
        UPDWON,
        UPDOWNVOLUME,
        BIDASKVOLUME,
        BROKER,
        LIST,

        FASTIDX,

        FASTINOUT,
        FASTINOUTVOLUME,
        FASTBIDASKVOLUME1,
        FASTBIDASKVOLUME2,
        FASTBIDASKVOLUME3,
        FASTUPDWON,
        FASTUPDOWNVOLUME,

        /// <summary>
        /// The explicit 19 equals what counting would give here, as do 39 and 58 below. A member
        /// inserted earlier would make two names share that number instead of shifting this one.
        /// </summary>
        ABIDASKVOLUME = 19,
        WBIDASKVOLUME,

        OPTVolatility = 21,
        OPTRatioVol = 22,
        FASTHIGHLOWCOUNT,

        TSEALERT,
        OTCALERT,
        HIGHLOWCOUNT,
        /// <summary>
        /// No member takes 27, since HIGHLOWCOUNT is 26.
        /// </summary>
        EXPRICE = 28,
        BROKER2,
        BIDORDER,
        ASKORDER,
        EXPRICE2,
        WHOLEBIDASK,
        FUNDBIDASK,
        STOCKBIDASK,
        BIDWARRANTBIDASK,
        ASKWARRANTBIDASK,
        VIX,            // only V3.0 mds
        BLOCKTRADE_PRICE = 39,
        BLOCKTRADE_BIDASK,
        BLOCKTRADE_BIDASKVOLUME,
        COMPBLOCKTRADE_PRICE,
        COMPBLOCKTRADE_BIDASK,
        INOUTVOLUME_NoWarrant,
        UPDWON_NoWarrant,
        INOUT_NoWarrant,
        UPDOWNVOLUME_NoWarrant,
        PRICE_SIMULATE,     //模擬
        PRICE_SIMULATESETTLE,        //模擬結算
        MinTick_L,          //現貨分時成交
        MinTick_K,          //期貨及選擇權分時成交
        HKPRICE,            //美股+港股現貨
        BLOCKTRADE_BESTBIDASK,        //期貨選擇權AT-交易
        PVH,                //VWAP
        MinTA,              //MinTA
        ORDER,              //Order
        ETrade,             //PVol by Trade
        ODDTRADEPRICE = 58,          //零股交易
        ODDSIMULATERADEPRICE,        //零股模擬
        ODDMINTICK_L,      //現貨分時成交
        TWALERT,            //台股警示類型
        /// <summary>
        /// TWBASEDIFF is 62, the highest tick value.
        /// </summary>
        TWBASEDIFF,

    };

    #endregion // Enumerations

}  // namespace DAQEngineComm.RT 
