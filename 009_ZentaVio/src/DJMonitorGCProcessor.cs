/*
 * Watches the runtime for approaching full garbage collections and, when one is signalled, either
 * forces a collection and records its cost or counts it as skipped. Which of the two happens
 * depends on m_isNotGCDuring, the state shared across the class: agenda callbacks and
 * STATUSCHANGERUNNING events write it, the idle loop reads it, and GetMonitorInfo reports it.
 * InitializeTask builds one DJAgenda per configured Times/Time node and routes each agenda's
 * running-state changes into ProcessSTATUSCHANGERUNNING. It then registers for full-GC
 * notifications before running the base initialisation. IdleTask loops over the approach and
 * complete notification pair until a wait returns something other than Succeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Messaging;
using System.Xml;
using System.Collections;

namespace ZentaVio
{
    public class DJMonitorGCProcessor : DJEventProcessor 
    {
        /// <summary>
        /// Number of forced collections; it rises only when an approach arrived while collections
        /// were allowed.
        /// </summary>
        private int m_gcCount = 0;
        /// <summary>
        /// Number of approach notifications that were skipped because m_isNotGCDuring was 1.
        /// </summary>
        private int m_gcCancelCount = 0;
        /// <summary>
        /// DateTime.Now.Ticks read just before the last forced collection, in 100-nanosecond units.
        /// </summary>
        private long m_lastGCTime = 0;
        /// <summary>
        /// Duration of the last forced collection in whole milliseconds.
        /// </summary>
        private long m_lastGCTimeOffset = 0;

        /// <summary>
        /// Collections are suppressed while this is 1. It is set from the running state of an
        /// agenda whose timer_id contains NOTGC and from the Mode of STATUSCHANGERUNNING events.
        /// Any value other than 1 lets the idle loop collect.
        /// </summary>
        private int m_isNotGCDuring = 0;
        /// <summary>
        /// Agendas in configuration order; the lifecycle methods and GetMonitorInfo walk this list.
        /// </summary>
        private List<DJAgenda> m_agendas = new List<DJAgenda>();

        public int IsNotGCDuring
        {
            get { return m_isNotGCDuring; }
        }

        public int GCCount
        {
            get { return m_gcCount; }
        }

        public int GCCancelCount
        {
            get { return m_gcCancelCount; }
        }


        public long LastGCTime
        {
            get { return m_lastGCTime; }
        }

        public long LastGCTimeOffset
        {
            get { return m_lastGCTimeOffset; }
        }

        /// <summary>
        /// Builds the agendas before base.InitializeTask runs and returns the base result. A
        /// failure to register for GC notification is logged and does not stop initialisation.
        /// </summary>
        public override int InitializeTask()
        {
            int rtn = 1;

            // config 
            XmlNode confAgendaNode = Config.ConfNode;
            TTimeout = 500;
            
            // agenda list
            XmlNodeList agendaNodeList = confAgendaNode.SelectNodes("Times/Time");
            for (int j = 0; j < agendaNodeList.Count; j++)
            {
                // agenda cfg
                XmlNode agendaNode = agendaNodeList[j];

                // time id
                string timeId = FenroDex.GetDataValue(agendaNode, "timer_id", string.Empty);
                
                // agenda
                DJAgenda childAgenda = new DJAgenda();
                // Each Time node configures its own agenda, so every node yields one independent
                // agenda.
                childAgenda.Config.SetConfig(agendaNode);
                // Agenda running-state changes go straight into the same handler as
                // STATUSCHANGERUNNING events. The event name is overwritten first so the head
                // matches what ProcessEvent would have dispatched.
                childAgenda.CallbackChangeRunning = delegate(DJEventHead head, Hashtable itemMap)
                {
                    // modify head event name for process normally
                    head.EventName = "STATUSCHANGERUNNING";
                    ProcessSTATUSCHANGERUNNING(head, itemMap);
                };

                // notify transfer
                childAgenda.Push = 0;
                // InitializeService runs while Push is 0, and Push becomes 1 only after it
                // returns, so these three lines must keep this order.
                childAgenda.InitializeService();
                childAgenda.Push = 1;

                // init special agenda
                if (timeId.Contains("NOTGC"))
                {
                    // Only a running NOTGC agenda sets the flag here; a non-running one leaves the
                    // current value. With several NOTGC agendas, any running one therefore turns
                    // suppression on at startup.
                    if (childAgenda.Runing == 1)
                    {
                        m_isNotGCDuring = childAgenda.Runing;
                    }

                    // log
                    StringBuilder mesg = new StringBuilder();
                    mesg.AppendFormat("DJMonitorGCProcessor::InitializeTask OK ({0})", m_isNotGCDuring);
                    FenroDex.Log(mesg, 10, "monitor\\gc", "during");
                }
                
                // add agenda to list
                m_agendas.Add(childAgenda);
            }

            // register gc
            try
            {
                // Asks the runtime to signal approaching full collections, with threshold 10 for
                // both generation 2 and the large object heap. Without this registration the waits
                // in IdleTask do not return Succeeded. The call can throw, for example when
                // concurrent GC is enabled, which is why it is caught and logged.
                GC.RegisterForFullGCNotification(10, 10);
            }
            catch (Exception ex)
            {
                StringBuilder mesg = new StringBuilder();
                mesg.AppendFormat("DJMonitorGCProcessor InitializeTask Error");
                FenroDex.LogException(mesg.ToString(), ex, 10);
            }

            // call base init
            rtn = base.InitializeTask();

            return rtn; 
        }

        /// <summary>
        /// Finishes each agenda in list order and returns 0.
        /// </summary>
        public override int ExitTask()
        {
            // agenda
            foreach (DJAgenda agenda in m_agendas)
            {
                agenda.FinishService();
            }

            return 0;
        }

        /// <summary>
        /// Passes the suspend value to every agenda and returns 1.
        /// </summary>
        public override int SuspendTask(int value)
        {
            // agenda
            foreach (DJAgenda agenda in m_agendas)
            {
                agenda.SuspendService(value);
            }

            return 1;
        }

        /// <summary>
        /// Starts every agenda, then returns the result of the base StartTask.
        /// </summary>
        public override int StartTask(int task)
        {
            // agenda
            foreach (DJAgenda agenda in m_agendas)
            {
                agenda.StartService();
            }

            return base.StartTask(task);
        }

        /// <summary>
        /// Blocks on the full-GC notification cycle: each pass waits for an approach, acts on it,
        /// then waits for completion. Any status other than Succeeded from either wait ends the
        /// loop, and so does an exception, which is logged. The base IdleTask result is returned
        /// afterwards.
        /// </summary>
        public override int IdleTask()
        {
            try
            {
                while (true)
                {
                    // Waits with no timeout until the runtime signals that a full collection is
                    // near.
                    GCNotificationStatus status = GC.WaitForFullGCApproach();
                    if (status == GCNotificationStatus.Succeeded)
                    {
                        // during do
                        bool allowGC = true;
                        // Suppression applies only when the flag is exactly 1.
                        if (m_isNotGCDuring == 1)
                        {
                            allowGC = false;
                        }

                        // allow gc
                        if (allowGC == true)
                        {
                            // tick
                            long beginTick = DateTime.Now.Ticks;

                            // do
                            StringBuilder mesg1 = new StringBuilder();
                            mesg1.AppendFormat("DJMonitorGCProcessor::IdleTask Approach Start GC");
                            FenroDex.Log(mesg1, 10, "monitor\\gc", "notify");
                            // The wall-clock time between the two DateTime.Now reads around this
                            // call becomes the reported cost.
                            GC.Collect();

                            // tick
                            long endTick = DateTime.Now.Ticks;
                            // Ticks are converted to milliseconds by integer division. For
                            // example, 2,537,000 ticks become 253 ms.
                            long offsetTick = (endTick - beginTick) / 10000;

                            // mesg
                            StringBuilder mesg2 = new StringBuilder();
                            mesg2.AppendFormat("DJMonitorGCProcessor::IdleTask Approach End GC (Cost:{0})", offsetTick);
                            FenroDex.Log(mesg2, 10, "monitor\\gc", "notify");

                            // save as monitor info
                            m_lastGCTime = beginTick;
                            // Time and duration change only for forced collections; a suppressed
                            // approach updates just the cancel count.
                            m_lastGCTimeOffset = offsetTick;
                            m_gcCount++;
                        }
                        else
                        {
                            m_gcCancelCount++;
                        }
                    }
                    else if (status == GCNotificationStatus.Canceled)
                    {
                        StringBuilder mesg = new StringBuilder();
                        mesg.AppendFormat("DJMonitorGCProcessor::IdleTask Approach Canceled GC");
                        FenroDex.Log(mesg, 10, "monitor\\gc", "notify");
                        break;
                    }
                    else
                    {
                        StringBuilder mesg = new StringBuilder();
                        mesg.AppendFormat("DJMonitorGCProcessor::IdleTask Approach Applicable GC");
                        FenroDex.Log(mesg, 10, "monitor\\gc", "notify");
                        break;
                    }

                    // Waits for the full collection to finish before looping back to wait for the
                    // next approach, which keeps the approach and complete waits paired in order.
                    status = GC.WaitForFullGCComplete();
                    if (status == GCNotificationStatus.Succeeded)
                    {
                        StringBuilder mesg = new StringBuilder();
                        mesg.AppendFormat("DJMonitorGCProcessor::IdleTask Complete Succeeded GC");
                        FenroDex.Log(mesg, 10, "monitor\\gc", "notify");
                    }
                    else if (status == GCNotificationStatus.Canceled)
                    {
                        StringBuilder mesg = new StringBuilder();
                        mesg.AppendFormat("DJMonitorGCProcessor::IdleTask Complete Canceled GC");
                        FenroDex.Log(mesg, 10, "monitor\\gc", "notify");
                        break;
                    }
                    else
                    {
                        StringBuilder mesg = new StringBuilder();
                        mesg.AppendFormat("DJMonitorGCProcessor::IdleTask Complete Applicable GC");
                        FenroDex.Log(mesg, 10, "monitor\\gc", "notify");
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                StringBuilder mesg = new StringBuilder();
                mesg.AppendFormat("DJMonitorGCProcessor IdleTask Error");
                FenroDex.LogException(mesg.ToString(), ex, 10);
            }

            // Reached only after the loop breaks or an exception is logged.
            return base.IdleTask();
        }

        /// <summary>
        /// Dispatches by event name; any other name is ignored.
        /// </summary>
        public override void ProcessEvent(DJEventHead head, Hashtable itemMap)
        {
            // switch
            switch (head.EventName)
            {
                // status change
                case "STATUSCHANGERUNNING":
                    ProcessSTATUSCHANGERUNNING(head, itemMap);
                    break;
                // object info
                case "GETOBJECTINFO":
                    ProcessGETOBJECTINFO(head, itemMap);
                    break;
            }
        }

        /// <summary>
        /// Reads the timer key from head.Value and the old and new running state from head.Type and
        /// head.Mode. Only keys containing NOTGC change the flag: Mode 1 suppresses collections and
        /// Mode 0 allows them. Other keys are ignored without logging.
        /// </summary>
        private void ProcessSTATUSCHANGERUNNING(DJEventHead head, Hashtable itemMap)
        {
            string key = head.Value;
            int timeOld = head.Type;
            int timeNew = head.Mode;

            // processor
            if (key.Contains("NOTGC"))
            {
                int notGCDuringOld = m_isNotGCDuring;
                m_isNotGCDuring = timeNew;

                // log
                StringBuilder mesg = new StringBuilder();
                mesg.AppendFormat("DJMonitorGCProcessor::ProcessSTATUSCHANGERUNNING GC NotDuring OK (TimeId:{0})(Old:{1})(New:{2})(Old Not GC During:{3})(New GC During:{4})", key, timeOld, timeNew, notGCDuringOld, m_isNotGCDuring);
                FenroDex.Log(mesg, 10, "monitor\\gc", "during");
            }
        }

        /// <summary>
        /// Appends an XML-like element with the base attributes and notGCDuring, then one DJAgenda
        /// child per agenda, and returns 1.
        /// </summary>
        public override int GetMonitorInfo(StringBuilder mesg, int type)
        {
            mesg.AppendFormat("<DJMonitorGCProcessor ");
            base.GetMonitorInfo(mesg, type);
            mesg.AppendFormat(" notGCDuring='{0}' ", m_isNotGCDuring);
            mesg.AppendFormat(" >");

            // inner
            foreach (DJAgenda agenda in m_agendas)
            {
                mesg.AppendFormat("<DJAgenda ");
                agenda.GetCommInfo(mesg, type);
                mesg.AppendFormat(" /> ");
            }

            mesg.AppendFormat("</DJMonitorGCProcessor>");
            return 1;

        }
    }
}
