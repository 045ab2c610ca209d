namespace JalriLia.Request
{
    /// <summary>
    /// OK is 0 and the errors run from 1 to 4; Unknown is set apart at 999 so new codes can be
    /// added after 4.
    /// </summary>
    public enum RequestStatus
    {
        /// <summary>
        /// 定义成功
        /// </summary>
        OK = 0,

        /// <summary>
        /// 解析异常
        /// </summary>
        ParseError = 1,

        /// <summary>
        /// 传送资料异常
        /// </summary>
        SendDataError = 2,

        /// <summary>
        /// 超时
        /// </summary>
        Timeout = 3,

        /// <summary>
        /// 连线错误
        /// </summary>
        ConnectError = 4,

        /// <summary>
        /// 未知
        /// </summary>
        Unknown = 999
    }
}
