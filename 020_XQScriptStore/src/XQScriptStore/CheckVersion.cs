namespace XQScriptStore
{
    using System.Collections.Generic;
    using BrideVo.Common;
    using BrideVo.Util;
    using BrideVo.Script;

    internal class CheckVersion
    {
        /// <summary>
        /// 處理 XS 檔 與 Database的差異
        /// </summary>
        public CheckVersion()
        {
        }

        #region 版本4/3專用
        /// <summary>
        /// 轉換成可以寫入 BS 的格式，會加密 ParamList 與 Extra
        /// </summary>
        /// <param name="fc">BS Condition</param>
        /// <returns>轉換後的 FilterCondition</returns>
        public FilterCondition ToDB(FilterCondition fc)
        {
            // A null input gives a null result instead of an exception.
            if (fc == null)
            {
                return null;
            }
            // Works on a copy so the caller's object is never left holding encrypted values.
            FilterCondition db = new FilterCondition(fc);
            db.ParamList = Utils.Encrypt(db.ParamList);
            db.Extra = Utils.Encrypt(db.Extra);
            return db;
        }

        /// <summary>
        /// 轉換成可以寫入 BS 格式，會加密 ParamList 與 Extra
        /// </summary>
        /// <param name="bc">Script</param>
        /// <returns>轉換結果</returns>
        public BSCondition ToDB(BSCondition bc)
        {
            if (bc == null)
            {
                return null;
            }
            BSCondition db = new BSCondition(bc);
            db.ParamList = Utils.Encrypt(db.ParamList);
            db.Extra = Utils.Encrypt(db.Extra);
            return db;
        }

        /// <summary>
        /// 轉換成可以寫入 篩選條件 的格式
        /// </summary>
        /// <param name="fcs">BS Condition</param>
        /// <returns>轉換結果</returns>
        public List<FilterCondition> ToDB(List<FilterCondition> fcs)
        {
            // The new list is a copy but holds the same items; each slot is replaced by an
            // encrypted copy, and the input list itself is not changed.
            List<FilterCondition> dbFilterList = new List<FilterCondition>(fcs);
            for (int i = 0; i < dbFilterList.Count; i++)
            {
                dbFilterList[i] = ToDB(dbFilterList[i]);
            }
            return dbFilterList;
        }

        /// <summary>
        /// 轉換成 Script 格式，會解密 ParamList 與 Extra
        /// </summary>
        /// <param name="dbfc">BS Condition</param>
        /// <returns>轉換結果</returns>
        public FilterCondition FromDB(FilterCondition dbfc)
        {
            if (dbfc == null)
            {
                return null;
            }

            // Decrypts into a new object; the stored record keeps its encrypted values.
            return new FilterCondition(dbfc)
            {
                ParamList = Utils.Decrypt(dbfc.ParamList),
                Extra = Utils.Decrypt(dbfc.Extra)
            };
        }

        public List<FilterCondition> FromDB(List<FilterCondition> dbfcs)
        {
            if (dbfcs == null)
            {
                return null;
            }
            // Unlike the list overload of ToDB, this replaces the items in place in the caller's
            // list and returns that same list.
            for (int i = 0; i < dbfcs.Count; i++)
            {
                dbfcs[i] = FromDB(dbfcs[i]);
            }
            return dbfcs;
        }

        #endregion

    }
}
