namespace ZentaVio.IO
{
    /// <summary>
    /// 消息路由
    /// </summary>
    public class DJMessageRoutingPathInfo
    {
        #region 常量

        /// <summary>
        /// Direction names; these are the values used for Dire on a routing packet.
        /// </summary>
        public const string FORWARD = "FORWARD";
        public const string BACK = "BACK";

        #endregion

        #region 成员变量

        /// <summary>
        /// 路径
        /// </summary>
        public string Path = string.Empty;

        /// <summary>
        /// 目标处理器1
        /// </summary>
        public string TPath1 = string.Empty;

        /// <summary>
        /// 目标处理器2
        /// </summary>
        public string TPath2 = string.Empty;

        /// <summary>
        /// 目标处理器3
        /// </summary>
        public string TPath3 = string.Empty;

        /// <summary>
        /// 起始处理器1
        /// </summary>
        public string SPath1 = string.Empty;

        /// <summary>
        /// 起始处理器2
        /// </summary>
        public string SPath2 = string.Empty;

        /// <summary>
        /// 起始处理器3
        /// </summary>
        public string SPath3 = string.Empty;

        /// <summary>
        /// 标识
        /// </summary>
        public string LogId = string.Empty;

        #endregion
    }
}
