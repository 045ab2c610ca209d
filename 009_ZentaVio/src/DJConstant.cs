/*
 * Central table of codes and settings: data-type codes, the sequence range, text and XML
 * constants, logging and tuning switches, async error code and message pairs, IO limits, and event
 * type codes and flag bits. Members declared const are fixed at compile time and copied into the
 * code that uses them, so changing one means rebuilding everything that depends on it. The public
 * static fields are read at run time and any code can reassign them, which changes behaviour
 * wherever they are read next.
 */
using System;
using System.Net.Cache;
using System.Text;

namespace ZentaVio
{
    //系统常量
    public partial class DJConstant
    {
        //数据类型>>
        public const int NONE = 0;           //数据类型
        /// <summary>
        /// The type codes run in sequence from NONE = 0 up to DECIMALTYPE = 8.
        /// </summary>
        public const int STRINGTYPE = 1;           //数据类型
        public const int INT32TYPE = 2;            //数据类型
        public const int INT64TYPE = 3;           //数据类型
        public const int SINGLETYPE = 4;           //数据类型
        public const int DOUBLETYPE = 5;           //数据类型
        public const int DATETIMETYPE = 6;           //数据类型
        public const int DATETYPE = 7;           //数据类型
        public const int DECIMALTYPE = 8;           //数据类型
        //数据类型<<

        public const long DJ_SEQU_NUM = 100000;//seq
        /// <summary>
        /// The range 0 to 99999 holds exactly 100000 values, which matches DJ_SEQU_NUM, so these
        /// three must change together.
        /// </summary>
        public const long DJ_SEQU_MIN = 0;     //生成的最小序号
        public const long DJ_SEQU_MAX = 99999; //生成的最大序号

        public const string CRLF = "\r\n";
        /// <summary>
        /// The declared utf-8 encoding agrees with ENCODING below. Single quotes are valid XML
        /// attribute delimiters.
        /// </summary>
        public const string XMLPREFIX = "<?xml version='1.0' encoding='utf-8' ?>";
        public const double ESB_TOLERANCE = 1e-8;

        //调试信息
        public static int ZENTAVIOLOG = 1;
        public static int DJLIBRARYLOG = 0;
        public static int CONNSOLLOG = 0;
        public static int CONSOLERROR = 0;

        public static int DOUBLEDEFAULTDIGIT = 6;//double的精度,双精度保持6位
        public static int WATCHPROCESSOR = 0;
        public static int WATCHPROCESSOR_FINISH_PERCENT = 0;
        public static int WATCHPROCESSORTIME = 5000;
        public static int RECURSION = 100000;//the recursion depth when handling sorted content
        public static int BatchTimeCheck = 10;
        public static int MAXCOST1 = 0;      //头部处理时间
        public static int MAXCOST2 = 0;      //处理事件的时间
        public static int MAXCOST3 = 5000;      //处理事件的时间
        public static int THREADWORKCOUNT = 0;      //工作线程数
        public static int THREADCPCOUNT = 0;
        public static int ERROR_RESOUSE = -1; //资源不可用
        public static int ERROR_TIMEOUT = -2; //超时

        /// <summary>
        /// The codes are stored as strings and form CODE/MESG pairs with distinct values. The
        /// KEY_NOTEXIST and REQUEST_NOTEXIST messages share the same text, so only the code tells
        /// those two apart.
        /// </summary>
        public static string ERROR_ASYNC_TIMEOUT_CODE = "-90000";
        public static string ERROR_ASYNC_TIMEOUT_MESG = "Timeout Error";
        public static string ERROR_ASYNC_HTTP_CODE = "-90001";
        public static string ERROR_ASYNC_HTTP_MESG = "Http Error";
        public static string ERROR_ASYNC_DB_CODE = "-90010";
        public static string ERROR_ASYNC_DB_MESG = "Db Error";
        public static string ERROR_ASYNC_SQLCOMMAND_NOTEXIST_CODE = "-90011";
        public static string ERROR_ASYNC_SQLCOMMAND_NOTEXIST_MESG = "Sql Command Not Exist Error";
        public static string ERROR_ASYNC_SQLCOMMAND_STATE_CODE = "-90012";
        public static string ERROR_ASYNC_SQLCOMMAND_STATE_MESG = "Sql Command State Error";
        public static string ERROR_ASYNC_SEND_API_CODE = "-91010";
        public static string ERROR_ASYNC_SEND_API_MESG = "Send API Error";
        public static string ERROR_ASYNC_SEND_SOCKET_CODE = "-91011";
        public static string ERROR_ASYNC_SEND_SOCKET_MESG = "Send Socket Error";
        public static string ERROR_ASYNC_RECEIVE_KEY_NOTEXIST_CODE = "-91021";
        public static string ERROR_ASYNC_RECEIVE_KEY_NOTEXIST_MESG = "Request Not Exist Error";
        public static string ERROR_ASYNC_RECEIVE_REQUEST_NOTEXIST_CODE = "-91022";
        public static string ERROR_ASYNC_RECEIVE_REQUEST_NOTEXIST_MESG = "Request Not Exist Error";
        public static string ERROR_ASYNC_RECEIVE_DATA_NOTEXIST_CODE = "-91023";
        public static string ERROR_ASYNC_RECEIVE_DATA_NOTEXIST_MESG = "Response Data Error";
        public static string ERROR_ASYNC_RECEIVE_RESPONSE_EXCEPTION_CODE = "-91024";
        public static string ERROR_ASYNC_RECEIVE_RESPONSE_EXCEPTION_MESG = "Response Process Error";

        /// <summary>
        /// ENCODING is readonly, so the reference cannot be reassigned, unlike the other static
        /// fields.
        /// </summary>
        public static readonly Encoding ENCODING = System.Text.Encoding.UTF8;
        /// <summary>
        /// A single shared policy object at the NoCacheNoStore level, which neither reads from nor
        /// writes to any cache.
        /// </summary>
        public static HttpRequestCachePolicy NoHttpCachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
        /// <summary>
        /// Both roots start as empty strings.
        /// </summary>
        public static string CONFIGROOT = string.Empty;
        public static string PRIVATEROOT = string.Empty;
        
        public static int SUPPLIER_NOREDO = -10000000;
        public static int IO_MAXCONNECTION = 1024;        //最大连接数
        /// <summary>
        /// The send and receive timeouts are 10000 ms, and each matching error value is the same
        /// number negated, -10000.
        /// </summary>
        public static int IO_SEND_TIMEOUT = 10000;  //发送数据超时(ms)
        public static int IO_SEND_TIMEOUT_ERROR = -10000;  //发送数据超时(ms)
        public static int IO_SEND_BUFFER_SIZE = 2048;  //发送数据缓存大小(B)
        public static int IO_SEND_BUFFER_COUNT = 1024;    //发送数据缓存大小(个数)
        public static int IO_RECEIVE_TIMEOUT = 10000;//接收数据超时(ms)
        public static int IO_RECEIVE_TIMEOUT_ERROR = -10000;//接收数据超时(ms)
        public static int IO_RECEIVE_BUFFER_SIZE = 2048; //接收数据缓存大小(B)
        public static int IO_RECEIVE_BUFFER_COUNT = 1024;   //接收数据缓存大小(个数)
        /// <summary>
        /// 1024 * 1024 * 10 = 10,485,760 bytes.
        /// </summary>
        public static int IO_RECEIVE_BUFFER_MAX = 1024 * 1024 * 10;   //接收数据缓存最大容量
        public static int SOCKET_SEND_ASYNC_EVNET_COUNT = 1024; //异步发送事件的最大个数

        /// <summary>
        /// A byte limit of 8, as the comment says.
        /// </summary>
        public static byte EVENT_TYPE_TTL = 8;                      //事件的最大转发次数
        public static byte EVENT_TYPE_LOG_COOKIE_ERROR = 1;         //事件的cookie错误，交易所断连信号
        public static byte EVENT_TYPE_LOG_COOKIE_NONE = 0;          //事件的cookie为NULL,最初始有开盘类信号，后面断连时不发送该类信号
        /// <summary>
        /// DJComplexSupplier adds 5000 to this value, giving the 8000 ms receive limits of its
        /// proxy source.
        /// </summary>
        public static int  EVENT_ALIVE_TIMEOUT = 3000;              //生存信号的发送间隔
        /// <summary>
        /// These resolve to 1, 2, 4 and 8, one bit each. They are static rather than const because
        /// a Math.Pow call is not a constant expression. Flags combine with OR and are tested with
        /// AND: COMPRESS | BASE64 = 9, and 9 &amp; EVENT_TYPE_ENCRYPT = 0.
        /// </summary>
        public static byte EVENT_TYPE_COMPRESS = (byte)Math.Pow(2, 0); //事件压缩位
        public static byte EVENT_TYPE_ENCRYPT = (byte)Math.Pow(2, 1);  //事件加密位
        public static byte EVENT_TYPE_GZIP = (byte)Math.Pow(2, 2);     //事件GZIP
        public static byte EVENT_TYPE_BASE64 = (byte)Math.Pow(2, 3);   //事件使用BASE64编码 
        /// <summary>
        /// The general message kinds take the values 1 to 5.
        /// </summary>
        public const byte EVENT_TYPE_LOG = 1;               //发送日志
        public const byte EVENT_TYPE_ALIVE = 2;            //发送生存信号
        public const byte EVENT_TYPE_PERFORMANCE = 3;            //发送性能数据
        public const byte EVENT_TYPE_SUBSCRIBE = 4;            //发送订阅数据
        public const byte EVENT_TYPE_SYSTEM = 5;            //发送系统数据
        // stock
        public const byte EVENT_TYPE_STOCKORDER = 100;          //证券委托
        public const byte EVENT_TYPE_STOCKMATCH = 101;          //证券成交
        public const byte EVENT_TYPE_STOCKTICK = 105;          //证券行情
        public const byte EVENT_TYPE_STOCKREFRESH = 106;          //证券刷新
        // futrue
        public const byte EVENT_TYPE_FUTUREORDER = 120;           //期货委托
        public const byte EVENT_TYPE_FUTUREMATCH = 121;           //期货成交
        public const byte EVENT_TYPE_FUTURETICK = 125;           //期货行情
        public const byte EVENT_TYPE_FUTUREREFRESH = 126;           //期货刷新
        public const byte EVENT_TYPE_INVOICE = 130;           //资金
        public const byte EVENT_TYPE_POSITION = 131;           //持仓
        // bond
        public const byte EVENT_TYPE_BONDORDER = 140;          //债券委托
        public const byte EVENT_TYPE_BONDMATCH = 141;          //债券成交
        public const byte EVENT_TYPE_BONDTICK = 145;          //债券行情
        public const byte EVENT_TYPE_BONDREFRESH = 146;          //债券刷新
        public static int STOCK_LOTSIZE = 1000;
    }
}
