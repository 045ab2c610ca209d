/*
 * Keeps the stop decision for the web service: a stop flag changed by events, and an optional
 * suspension window read from configuration. The processor registers itself with the singleton
 * timer service for each Times/Time node. As an IDJObserver, it wraps every Update call into an
 * event sent through SendMessage. ProcessEvent dispatches by event name: STATUSCHANGERUNNING
 * events from a STOP timer update the flag, and TIME events are only logged. IsStopOperation
 * combines the flag with the window, whose Begin and End are stored as DateTime ticks.
 */
using System;
using System.Linq;
using System.Text;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Collections;
using System.Xml;

namespace ZentaVio.WebService
{
    /// <summary>
    /// 指定系統暫時停止時段記錄用
    /// </summary>
    public class DJWebServiceSuspendInfo
    {
        /// <summary>
        /// 來源編號
        /// </summary>
        public string TT;
        /// <summary>
        /// 暫停服務)
        /// </summary>
        public string Session;

        /// <summary>
        /// 暫停服務時段(開始)
        /// </summary>
        public long Begin;

        /// <summary>
        /// 暫停服務時段(結束)
        /// </summary>
        public long End;
    }

    /// <summary>
    /// 運作處理
    /// </summary>
    public class DJWebServiceOperationStateProcessor : DJEventAgendaProcessor, IDJObserver
    {
        /// <summary>
        /// SuspendInfo
        /// </summary>
        private DJWebServiceSuspendInfo m_suspendInfo;

        /// <summary>
        /// 暫停
        /// </summary>
        private int m_stop;

        /// <summary>
        /// 運作狀態實體
        /// </summary>
        public DJWebServiceOperationState OperationState
        {
            get;
            set;
        }

        /// <summary>
        /// 觀察名稱
        /// </summary>
        public string ObserverName
        {
            get;
            set;
        }

        /// <summary>
        /// 暫停
        /// </summary>
        public int Stop
        {
            get
            {
                return m_stop;
            }
            set
            {
                m_stop = value;
            }
        }

        /// <summary>
        /// 過濾器
        /// </summary>
        /// <param name="head">DJEventHead</param>
        /// <param name="itemMap">項目集合</param>
        /// <returns>true：通過，false：不通過</returns>
        public bool Filter(DJEventHead head, Hashtable itemMap)
        {
            // true: 全接收
            return true;
        }

        /// <summary>
        /// 直接更新
        /// </summary>
        /// <param name="head">DJEventHead</param>
        /// <param name="itemMap">項目集合</param>
        public void Update(DJEventHead head, Hashtable itemMap)
        {
            DJEventContent eventObject;
            // Only the head is placed in the new event; itemMap is not copied into it.
            eventObject = new DJEventContent();
            eventObject.Head = head;
            SendMessage(eventObject);
        }

        /// <summary>
        /// 初始化Task服務
        /// </summary>
        /// <returns>實體運作結果，值>0：成功，值=0：啟動中，值<0：失敗，值=DJDefine.HOME:服務無啟動</returns>
        public override int InitializeTask()
        {
            int result = 0;
            int process = DJDefine.ON;
            XmlNode confNode = null;
            XmlNode node = Config.ConfNode;

            // 設定時間取得位置
            XmlNodeList confNodes = node.SelectNodes("Times/Time");
            // Each Time node adds a listener on the single timer service instance, with this
            // processor passed as the observer.
            for (int i = 0; i < confNodes.Count; i++)
            {
                confNode = confNodes[i];
                DJTimerService timerService = DJSingleton<DJTimerService>.Instance();
                timerService.AddTimeListen(confNode, this as IDJObserver);
            }

            // 設定系統暫時停止時段
            confNode = node.SelectSingleNode("StopTime");
            if (confNode != null)
            {
                string beginString = FenroDex.GetDataValue(confNode, "begin", string.Empty, 0);
                string endString = FenroDex.GetDataValue(confNode, "end", string.Empty, 0);
                // Both values are read as 14-character timestamps: characters 0–7 are the date
                // part and characters 8–13 the time part, rebuilt as "date time" text for
                // DateTime.TryParse. A value shorter than 14 characters makes Substring throw
                // ArgumentOutOfRangeException.
                string begin = DJDateInfo.GetDateInfo(beginString.Substring(0,8),DJDateFormatKind.dateString) + " " +
                    DJDateInfo.GetTimeInfo(beginString.Substring(8, 6), DJDateFormatKind.timeString);
                string end = DJDateInfo.GetDateInfo(endString.Substring(0,8), DJDateFormatKind.dateString) + " " +
                    DJDateInfo.GetTimeInfo(endString.Substring(8, 6), DJDateFormatKind.timeString);
                DateTime beginDate = DateTime.Now;
                DateTime endDate = DateTime.Now;

                // The window is kept only when both ends parse; otherwise m_suspendInfo stays null
                // and IsStopOperation ignores the window.
                if (DateTime.TryParse(begin, out beginDate))
                {
                    if (DateTime.TryParse(end, out endDate))
                    {
                        m_suspendInfo = new DJWebServiceSuspendInfo();
                        // Ticks are stored so IsStopOperation can compare them directly with
                        // DateTime.Now.Ticks.
                        m_suspendInfo.Begin = beginDate.Ticks;
                        m_suspendInfo.End = endDate.Ticks;
                    }
                }
            }

            if (process == DJDefine.ON)
            {
                // process is ON at this point, so the base task is initialized and its result
                // returned.
                result = base.InitializeTask();
            }

            return result;
        }

        /// <summary>
        /// 清除資料
        /// </summary>
        public void ClearData()
        {
        }

        /// <summary>
        /// 處理之前
        /// </summary>
        /// <returns>實體運作結果，值>0：成功，值=0：啟動中，值<0：失敗，值=DJDefine.HOME:服務無啟動</returns>
        public override int ProcessEventBefore()
        {
            // Measure slot 0 is started here and stopped in ProcessEventAfter, bracketing event
            // processing.
            Measure.Start(0);
            return DJDefine.OK;
        }

        /// <summary>
        /// 處理之後
        /// </summary>
        /// <returns>實體運作結果，值>0：成功，值=0：啟動中，值<0：失敗，值=DJDefine.HOME:服務無啟動</returns>
        public override int ProcessEventAfter()
        {
            Measure.Stop(0);
            return DJDefine.OK;
        }

        /// <summary>
        /// 回應監視資訊
        /// </summary>
        /// <param name="mesg">回應字串</param>
        /// <param name="type">型態</param>
        /// <returns>實體運作結果，負值表示異常，其餘為正常</returns>
        public override int GetMonitorInfo(StringBuilder mesg, int type)
        {
            mesg.AppendFormat("<DJWebServiceOperationStateProcessor ");
            // The current stop flag is written as an attribute ahead of the base monitor text.
            mesg.AppendFormat(" stop='{0}'", m_stop);
            base.GetMonitorInfo(mesg, type);
            mesg.AppendFormat(" >");
            mesg.AppendFormat("</DJWebServiceOperationStateProcessor>");
            return DJDefine.OK;
        }

        /// <summary>
        /// 事件命令
        /// </summary>
        /// <param name="head">DJEventHead</param>
        /// <param name="itemMap">項目集合</param>
        public override void ProcessEvent(DJEventHead head, Hashtable itemMap)
        {
            // Event names are matched exactly and case-sensitively; any other name is ignored.
            switch (head.EventName)
            {
                case "STATUSCHANGERUNNING":
                    ProcessSTATUSCHANGERUNNING(head, itemMap);
                    break;
                case "TIME":
                    ProcessTIME(head, itemMap);
                    break;
                case "GETOBJECTINFO":
                    ProcessGETOBJECTINFO(head, itemMap);
                    break;
            }
        }

        /// <summary>
        /// 事件-狀態改變
        /// </summary>
        /// <param name="head">DJEventHead</param>
        /// <param name="itemMap">項目集合</param>
        private void ProcessSTATUSCHANGERUNNING(DJEventHead head, Hashtable itemMap)
        {
            // Head fields carry the data: Value holds the timer id, Type the old running value and
            // Mode the new one, which becomes the stop flag.
            string value = head.Value;
            int oldStop = head.Type;
            int newStop = head.Mode;
            // Only timers whose id contains "STOP" change the flag. For example, a Mode of
            // DJDefine.ON makes IsStopOperation return true until another STOP change sets the
            // flag back to OFF.
            if (value.Contains("STOP"))
            {
                int ostop = m_stop;
                m_stop = newStop;
                StringBuilder action = new StringBuilder();
                action.AppendFormat("DJWebServiceOperationStateProcessor::ProcessSTATUSCHANGERUNNING Connect OK (TimeId:{0})(Old:{1})(New:{2})(Old Stop:{3})(New Stop:{4})"
                    , value, oldStop, newStop, ostop, m_stop);
                OperationState.Server.LogInfoMessage(action.ToString(), 10, "operation");
            }
        }
        
        /// <summary>
        /// 事件-時間
        /// </summary>
        /// <param name="head">DJEventHead</param>
        /// <param name="itemMap">項目集合</param>
        public override void ProcessTIME(DJEventHead head, Hashtable itemMap)
        {
            int kind = head.Kind;
            string mesg = head.Mesg;
            string value = head.Value;

            StringBuilder action = new StringBuilder();
            // The timer token is only logged; a TIME event changes no state here.
            action.AppendFormat("DJWebServiceOperationStateProcessor::ProcessTIME OK (Token:{0})", value);
            OperationState.Server.LogInfoMessage(action.ToString(), 10, "operation");
        }

        /// <summary>
        /// 是否要停止運作
        /// </summary>
        /// <returns>true：是，false：否</returns>
        public bool IsStopOperation()
        {
            bool result = false;
            // Any stop value other than OFF always returns true. With stop OFF, the result is false
            // when no window is configured. When a window exists, it is true only while the
            // current time is inside that window.
            if (m_stop == DJDefine.OFF)
            {
                if (m_suspendInfo == null)
                {
                    result = false;
                }
                else
                {
                    long now = DateTime.Now.Ticks;
                    // Both bounds are inclusive, so a moment equal to Begin or End counts as
                    // inside the window.
                    if (now >= m_suspendInfo.Begin && now <= m_suspendInfo.End)
                    {
                        result = true;
                    }
                }
            }
            else
            {
                result = true;
            }

            return result;
        }
    }
}
