namespace BrideVo.Common
{
    /// <summary>
    /// 依據客戶端 Client 使用語系將字串編碼內的字轉換為相對應的字型
    /// 因為過去曾使用自訂編碼表,造成各語系需要不同的編碼表產生客制化資料夾問題,
    /// 為避免再次生產不必的資料層級,例:tw、hk
    /// 故透過 CultureSpecialization 將使用者語系傳至後端進行相對應的編碼轉換
    /// </summary>
    public class CultureSpecialization
    {
        /// <summary>
        /// 依照 Client 語系給予字元編碼
        /// </summary>
        /// <param name="sLang"></param>
        /// <returns></returns>
        public static string GetCharSet(string sLang)
        {
            // Null or empty language falls back to utf-8, the same as any unknown language.
            if (string.IsNullOrEmpty(sLang))
            {
                return "utf-8";
            }
            // Only "tw" and "cn" map to a legacy code page, in any letter case; "hk" and the rest
            // get utf-8.
            switch (sLang.ToLower())
            {
                case "tw":
                    return "big5-hkscs";
                case "cn":
                    return "gb2312";
                default:
                    return "utf-8";
            }
        }
    }
}
