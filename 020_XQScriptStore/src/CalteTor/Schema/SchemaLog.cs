using System;

namespace CalteTor.Schema
{
    /// <summary>
    /// 每日腳本紀錄 (StorageScriptLog) 的資料結構：表格同 v6.1，名稱為 "log"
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
        }
    }
}
