using System;
using System.Linq;

namespace CalteTor.Schema
{
    /// <summary>
    /// 每日腳本紀錄 (StorageScriptLog) 的資料結構：表格同 v6.1，名稱為 "log"；每次編譯新增一列，
    /// 同一腳本一天可有多列，所以 Id 不是主鍵
    /// </summary>
    public class SchemaLog : SchemaVersion6Point1, ISchema
    {
        /// <summary>
        /// 取得結構名稱
        /// </summary>
        public new String Name { get; } = "log";

        /// <summary>
        /// <see cref="SchemaLog" /> 實例建構子
        /// </summary>
        internal SchemaLog()
        {
            foreach (Column id in this.Tables.SelectMany(t => t).Where(c => c.PrimaryKey))
            {
                id.PrimaryKey = false;
                id.Unique = false;
            }
        }
    }
}
