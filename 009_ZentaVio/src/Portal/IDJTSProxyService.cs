namespace ZentaVio.Portal
{
    using ZentaVio;
    using DJEncryption;
    using System;

    /// <summary>
    /// 实现将通信框架独立
    /// 有函数 void Init(string configFile)  初始化时设置通信框架的配置文件
    /// 有函数 string Call(string api, string paramenters, string clientIP) 
    /// </summary>
    public interface IDJTSProxyService
    {
        /// <summary>
        /// 调用服务-字符串参数,字符串返回
        /// </summary>
        string Call(string api, string paramenters, string clientIP);
        /// <summary>
        /// Same as the three argument Call, with an explicit timeout.
        /// </summary>
        string Call(string api, string paramenters, string clientIP, int timeout);

        /// <summary>
        /// EnableLogFile opens a log file by name and CloseLogFile closes it.
        /// </summary>
        void CloseLogFile();
        void EnableLogFile(string logFileName);

        /// <summary>
        /// 初始化,在使用其它函数前必须初始化
        /// </summary>
        void Init(string configFile);
        /// <summary>
        /// Sets up logging from a configuration string instead of a file name.
        /// </summary>
        void InitLogger(string loggerString);

        void LogError(string str);
        void LogException(Exception exception);
        void LogInfo(string str);
    }
}
