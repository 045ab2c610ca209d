/*
 * Holds static row-count limits shared by the UI; XQMessageBehavior uses FetchCount and TrimCount
 * to compute scroll offsets after rows are fetched or trimmed.
 */
using XQSensorExecLog.Common.Enums;

namespace XQSensorExecLogUI.Common
{
    public class CommonParameter
    {
        #region Parameter
        /// <summary>1回の検索件数</summary>
        public static readonly int FetchCount = 2000;
        /// <summary>非表示にするメモリリミット上限</summary>
        public static readonly int TrimCount = 3000;
        /// <summary>1万件を超えるとメモリクラッシュの恐れあり</summary>
        public static readonly int MaxRowCount = 5000;
        #endregion
    }
}
