using System;

namespace ZentaVio
{
    /// <summary>
    /// The DJConstant members the framework reads besides those in DJConstant.cs: value kinds of
    /// FenroDex.GetTypeCheckValue, result codes, date/time formats of DJDateInfo, timer periods and
    /// the socket event head IDs (the same numbers as EVENT_TYPE_*).
    /// </summary>
    public partial class DJConstant
    {
        // value kinds (FenroDex.GetDataValue / GetTypeCheckValue); VALUEDEFAULT skips the check
        public const int VALUEDEFAULT = 0;
        public const int VALUESTRING = STRINGTYPE;
        public const int NUMBERINT = INT32TYPE;
        public const int NUMBERLONG = INT64TYPE;
        public const int NUMBERSINGLE = SINGLETYPE;
        public const int NUMBERDOUBLE = DOUBLETYPE;
        public const int NUMBERDECIMAL = DECIMALTYPE;

        // results
        public const int TRUE = 1;
        public const int FALSE = 0;
        public const int VALUETRUE = 1;
        public const int VALUEFALSE = 0;
        public const int RET_OK = 1;
        public const int RET_ERROR = -1;
        public const int DJ_OK = 1;
        public const int DJ_RESULT_ERROR_OK = 0;

        public enum PROC_RESULT
        {
            FAILURE = -1,
            SUCCESS = 1,
        }

        public enum HTTP_CODE
        {
            HTTP_OK = 200,
        }

        // log
        public const int DEBUGLEVEL_0 = 0;
        public const string NORELEVANCELOG_HTTPCOMM = "httpcomm";

        // DJDateInfo formats: date 10 = yyyyMMdd, time 2 = HHmmss
        public const int DATEDEFAULT10 = 10;
        public const int TIMEDEFAULT02 = 2;

        public enum DATETIME_FORMAT
        {
            YYYYYYMMDD_HHMMSS = 0,
        }

        public const string ENCODINGBIGCODE = "big5";

        // DJTimerService periods (timer_peri): 0 day, 10 week, 20 month, and the steps between runs
        public const int TIME_PERI_LABEL_DAY = 0;
        public const int TIME_PERI_LABEL_WEEK = 10;
        public const int TIME_PERI_LABEL_MONTH = 20;
        public const double TIME_SIGN_STEP_DAY = 1;
        public const double TIME_SIGN_STEP_WEEK = 7;
        public const double TIME_SIGN_STEP_MONTH = 1;
        public const int WEEK_STEP = 7;

        // socket event head IDs (FenroDex.GetHeadEventName)
        public const byte EVENT_HEAD_ID_LOGEVENT = EVENT_TYPE_LOG;
        public const byte EVENT_HEAD_ID_ALIVE = EVENT_TYPE_ALIVE;
        public const byte EVENT_HEAD_ID_PERFORMANCE = EVENT_TYPE_PERFORMANCE;
        public const byte EVENT_HEAD_ID_SUBSCRIBE = EVENT_TYPE_SUBSCRIBE;
        public const byte EVENT_HEAD_ID_SYSTEM = EVENT_TYPE_SYSTEM;
        public const byte EVENT_HEAD_ID_STOCKORDER = EVENT_TYPE_STOCKORDER;
        public const byte EVENT_HEAD_ID_STOCKMATCH = EVENT_TYPE_STOCKMATCH;
        public const byte EVENT_HEAD_ID_STOCKTICK = EVENT_TYPE_STOCKTICK;
        public const byte EVENT_HEAD_ID_STOCKREFRESH = EVENT_TYPE_STOCKREFRESH;
        public const byte EVENT_HEAD_ID_FUTUREORDER = EVENT_TYPE_FUTUREORDER;
        public const byte EVENT_HEAD_ID_FUTUREMATCH = EVENT_TYPE_FUTUREMATCH;
        public const byte EVENT_HEAD_ID_FUTURETICK = EVENT_TYPE_FUTURETICK;
        public const byte EVENT_HEAD_ID_FUTUREREFRESH = EVENT_TYPE_FUTUREREFRESH;
        public const byte EVENT_HEAD_ID_INVOICE = EVENT_TYPE_INVOICE;
        public const byte EVENT_HEAD_ID_POSITION = EVENT_TYPE_POSITION;
        public const byte EVENT_HEAD_ID_BONDORDER = EVENT_TYPE_BONDORDER;
        public const byte EVENT_HEAD_ID_BONDMATCH = EVENT_TYPE_BONDMATCH;
        public const byte EVENT_HEAD_ID_BONDTICK = EVENT_TYPE_BONDTICK;
        public const byte EVENT_HEAD_ID_BONDREFRESH = EVENT_TYPE_BONDREFRESH;
    }
}
