/*
 * Builds and drives a stop-state monitor made of one DJAgenda per configured Times/Time node and a
 * single DJWebServiceOperationStateProcessor. A callback installed on each agenda turns its
 * running-state changes into STATUSCHANGERUNNING events for the processor, and the processor
 * decides whether operation should stop. Lifecycle calls fan out to the processor and all agendas:
 * the processor starts first and is wound down last. IsStopOperation lets callers read the
 * processor's decision.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Xml;

namespace ZentaVio.WebService
{
    /// <summary>
    /// DJ底層
    /// </summary>
    public class DJWebServiceOperationState : DJService
    {
        /// <summary>
        /// Id
        /// </summary>
        private string m_id = string.Empty;

        /// <summary>
        /// 服務處理器
        /// </summary>
        private DJWebServiceOperationStateProcessor m_processor = new DJWebServiceOperationStateProcessor();

        /// <summary>
        /// DJ代理人清單
        /// </summary>
        private List<DJAgenda> m_agendas = new List<DJAgenda>();

        /// <summary>
        /// 服務伺服器
        /// </summary>
        public DJWebService Server
        {
            get;
            set;
        }

        /// <summary>
        /// 服務代號
        /// </summary>
        public string Id
        {
            get
            {
                return m_id;
            }
            set
            {
                m_id = value;
            }
        }

        /// <summary>
        /// 初始化服務
        /// </summary>
        /// <returns>實體運作結果，值>0：成功，值=0：啟動中，值<0：失敗，值=DJDefine.HOME:?</returns>
        public override int InitializeService()
        {
            XmlNode node = Config.ConfNode;
            XmlNode confNode;
            XmlNodeList confNodes = node.SelectNodes("Times/Time");

            // 取出全部的 Time 節點檢查是否為 STOP 設定檔並啟動/暫停時間服務
            for (int i = 0; i < confNodes.Count; i++)
            {
                confNode = confNodes[i];
                // timer_id is read only to spot STOP timers below; the agenda takes its own
                // settings from the same node.
                string timeId = FenroDex.GetDataValue(confNode, "timer_id", string.Empty, 0);
                // Each agenda's callback captures m_processor, so state changes from every agenda
                // are sent to the one shared processor as STATUSCHANGERUNNING events.
                DJAgenda djAgenda = new DJAgenda();

                // 設定 Head
                djAgenda.Config.SetConfig(confNode);

                // 回呼 CallbackChangeRunning 運作
                djAgenda.CallbackChangeRunning = (head, itemMap) =>
                {
                    DJEventContent eventObj = FenroDex.GetDJEventContent(head, itemMap);
                    eventObj.Head.EventName = "STATUSCHANGERUNNING";
                    m_processor.SendMessage(eventObj);
                };

                djAgenda.Push = 0;
                djAgenda.InitializeService();
                djAgenda.Push = 1;

                // 時間設定為 STOP 時，取得 Runing 狀態並設定處理器的 STOP 狀態
                if (timeId.Contains("STOP"))
                {
                    // Any timer_id containing "STOP" counts here. If such an agenda is already ON
                    // after initialization, the processor starts in the stop state before any
                    // change event arrives.
                    if (djAgenda.Runing == DJDefine.ON)
                    {
                        // 設定至處理器的STOP狀況
                        m_processor.Stop = djAgenda.Runing;
                    }
                }

                m_agendas.Add(djAgenda);
            }

            // 初始化事件內部服務
            confNode = node;
            // The processor gets the whole service node, so it reads the same Times/Time list and
            // also the StopTime node.
            m_processor.Config.SetConfig(confNode);
            // This must be set before events arrive, because the processor logs through
            // OperationState.Server.
            m_processor.OperationState = this;
            m_processor.InitializeTask();

            return DJDefine.OK;
        }

        /// <summary>
        /// 啟動服務
        /// </summary>
        /// <returns>實體運作結果，值>0：成功，值=0：啟動中，值<0：失敗，值=DJDefine.HOME:?</returns>
        public override int StartService()
        {
            // 啟動處理器
            m_processor.StartTask(DJThreadDefine.THREAD_STATUS_START);

            // 啟動代理人
            foreach (DJAgenda agenda in m_agendas)
            {
                // Agendas start only after the processor has been started, so it is already
                // running when their callbacks come in.
                agenda.StartService();
            }

            return DJDefine.OK;
        }

        /// <summary>
        /// 暫停服務
        /// <param name="value">暫停值</param>
        /// </summary>
        /// <returns>實體運作結果，值>0：成功，值=0：啟動中，值<0：失敗，值=DJDefine.HOME:?</returns>
        public override int SuspendService(int value)
        {
            // 暫停代理人
            foreach (DJAgenda agenda in m_agendas)
            {
                // Agendas are suspended before the processor, the reverse of the start order.
                agenda.SuspendService(value);
            }

            // 暫停處理器
            m_processor.SuspendTask(value);

            return DJDefine.OK;
        }

        /// <summary>
        /// 完成服務
        /// </summary>
        /// <returns>實體運作結果，值>0：成功，值=0：啟動中，值<0：失敗，值=DJDefine.HOME:？</returns>
        public override int FinishService()
        {
            // 完成代理人
            foreach (DJAgenda agenda in m_agendas)
            {
                // Agendas are finished before the processor, matching the suspend order.
                agenda.FinishService();
            }

            // 完成處理器
            m_processor.FinishTask();

            return DJDefine.OK;
        }

        /// <summary>
        /// 清除資料
        /// </summary>
        public void ClearData()
        {
            m_processor.ClearData();
        }

        /// <summary>
        /// 取得集群資訊
        /// </summary>
        /// <param name="mesg">回應字串</param>
        /// <param name="type">型態</param>
        /// <returns>實體運作結果，值>0：成功[接收到回應字串]，值<=0：失敗[回應異常]，值=DJDefine.HOME:？</returns>
        public override int GetCommInfo(StringBuilder mesg, int type)
        {
            // The processor's monitor text is nested inside this element, and each agenda adds a
            // self-closing DJAgenda element whose attributes come from its own GetCommInfo.
            mesg.AppendFormat("<DJWebServiceOperationState id='{0}' ", m_id);
            mesg.AppendFormat(" >");
            m_processor.GetMonitorInfo(mesg, type);

            foreach (DJAgenda agenda in m_agendas)
            {
                mesg.AppendFormat("<DJAgenda ");
                agenda.GetCommInfo(mesg, type);
                mesg.AppendFormat(" /> ");
            }
            mesg.AppendFormat("</DJWebServiceOperationState>");
            return DJDefine.OK;
        }

        /// <summary>
        /// 是否要停止運作
        /// </summary>
        /// <returns>true：是，false：否</returns>
        public bool IsStopOperation()
        {
            bool result = false;

            result = m_processor.IsStopOperation();

            return result;
        }
    }
}
