/*
 * Collects items posted under a key and delivers them in one batch after a delay.
 * AddEventMergeInfo counts each item and sends it as an ADDEVENTMERGEINFO event. The event handler
 * files the item into a pending entry, and the first item of a batch fixes that entry's deadline.
 * On BATCHPROCESS, ProcessCheck takes every entry whose deadline has passed, stamps the key's last
 * delivery time, and sends one EVENTMERGEINFOS message per processor code. A TIME event subtracts
 * the pending item counts from the counters and drops all pending entries undelivered.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml;
using System.Text;
using System.Collections;
using System.Collections.Generic;

namespace ZentaVio
{
    /// <summary>
    /// Pending batch for one key. ObjFirst and ObjLast keep the Obj of the first and latest item,
    /// and Infos collects each item's Info in arrival order. ExecuteTimeTick holds a delay in
    /// milliseconds when posted, but an absolute DateTime tick deadline once the processor stores
    /// the entry.
    /// </summary>
    public class DJEventMergeInfo
    {
        public string Key;
        public string Value;
        public long LastExecueTimeTick;
        public long ExecuteTimeTick;
        public Object Obj;
        public Object ObjFirst;
        public Object ObjLast;
        public Object Info;
        public List<Object> Infos = new List<Object>();
        public IDJSendMessage Processor;
        public bool FirstRun = true;

        /// <summary>
        /// Shallow copy used as the delivered snapshot; Infos is shared by reference, so the live
        /// entry must get a new list rather than have the old one cleared.
        /// </summary>
        public DJEventMergeInfo Clone()
        {
            DJEventMergeInfo mergeInfo = new DJEventMergeInfo();
            mergeInfo.Key = this.Key;
            mergeInfo.Value = this.Value;
            mergeInfo.ExecuteTimeTick = this.ExecuteTimeTick;
            mergeInfo.Obj = this.Obj;
            mergeInfo.ObjFirst = this.ObjFirst;
            mergeInfo.ObjLast = this.ObjLast;
            mergeInfo.Infos = this.Infos;
            mergeInfo.Key = this.Key;
            mergeInfo.Processor = this.Processor;
            return mergeInfo;
        }
    }

    public class DJEventMergeProcessor : DJEventAgendaProcessor, IDJObserver
    {
        /// <summary>
        /// Pending entries by key; ProcessADDEVENTMERGEINFO creates them, and they are removed once
        /// delivered or when a TIME event arrives.
        /// </summary>
        private Hashtable m_eventMergeInfos = new Hashtable();
        /// <summary>
        /// Per key, the DateTime.Now.Ticks of the last delivery; a key never delivered reads as 0.
        /// </summary>
        private Hashtable m_lastExecueTimeTicks = new Hashtable();
        /// <summary>
        /// Per key, a running count of items posted through AddEventMergeInfo. Within this class it
        /// is raised at posting and lowered only through ProcessTIME, by the number of items that
        /// handler discards.
        /// </summary>
        private Hashtable m_eventMergeCounts = new Hashtable();

        private string m_id = string.Empty;
        public string ObserverName
        {
            get;
            set;
        }
        public string Id
        {
            get { return m_id; }
            set { m_id = value; }
        }

        /// <summary>
        /// Accepts every event without looking at it.
        /// </summary>
        public bool Filter(DJEventHead head, Hashtable itemMap)
        {
            return true;
        }

        public void Update(DJEventHead head, Hashtable itemMap)
        {
            int kind = head.Kind;
            string channel = FenroDex.GetDataValue(head.Value, string.Empty);
        }

        /// <summary>
        /// The name is the class name, with _Id appended when Id is set, e.g. Id "2" gives
        /// DJEventMergeProcessor_2.
        /// </summary>
        public override string ToString()
        {
            string name = string.Empty;
            if (string.IsNullOrEmpty(m_id))
            {
                name = string.Format("{0}", "DJEventMergeProcessor");
            }
            else
            {
                name = string.Format("{0}_{1}", "DJEventMergeProcessor", m_id);
            }

            return name;
        }

        public override int InitializeTask()
        {

            XmlNode config = this.Config.ConfNode;

            StringBuilder logMesg = new StringBuilder();
            logMesg.AppendFormat("DJEventMergeProcessor::InitializeTask OK. ");
            FenroDex.Log(logMesg.ToString());

            this.BatchTimeCheck = 150;
            return base.InitializeTask();
        }

        /// <summary>
        /// Writes one XML element whose attributes are the pending entry count and the number of
        /// keys that have a counter, including counters at 0. The base class adds its attributes
        /// before the start tag is closed, and the matching end tag follows.
        /// </summary>
        public override int GetMonitorInfo(StringBuilder mesg, int type)
        {
            mesg.AppendFormat("<DJEventMergeProcessor modelEventInfoCount='{0}' eventMergeCount='{1}' ",
                m_eventMergeInfos.Count,
                m_eventMergeCounts.Count);
            base.GetMonitorInfo(mesg, type);
            mesg.AppendFormat(" >");

            mesg.AppendFormat("</DJEventMergeProcessor>");

            return 1;
        }

        /// <summary>
        /// Dispatches by event name, and unknown names are ignored. BATCHPROCESS runs
        /// ProcessBATCHPROCESS and then ProcessCheck, so due entries are delivered on each batch
        /// event.
        /// </summary>
        public override void ProcessEvent(DJEventHead head, Hashtable itemMap)
        {
            switch (head.EventName)
            {
                case "ADDEVENTMERGEINFO":
                    ProcessADDEVENTMERGEINFO(head, itemMap);
                    break;
                case "GETOBJECTINFO":
                    ProcessGETOBJECTINFO(head, itemMap);
                    break;
                case "BATCHPROCESS":
                    ProcessBATCHPROCESS(head, itemMap);
                    this.ProcessCheck();
                    break;
                case "TIME":
                    ProcessTIME(head, itemMap);
                    break;
                case "CHANGERUNNING":
                    ProcessCHANGERUNNING(head, itemMap);
                    break;
                default:
                    break;
            }
        }

        public override void ProcessTIME(DJEventHead head, Hashtable itemMap)
        {
            int kind = head.Kind;
            string text = FenroDex.GetDataValue(head.Mesg, string.Empty);
            string name = FenroDex.GetDataValue(head.Value, string.Empty);
            // Subtracts each pending entry's item count from its key's counter before the entries
            // are dropped, so ChecCanEventMerge stops counting them; their items are not
            // delivered.
            foreach (DictionaryEntry entry in m_eventMergeInfos)
            {
                this.SetEventMergeCount(entry.Value as DJEventMergeInfo);
            }
            m_eventMergeInfos.Clear();
        }

        /// <summary>
        /// Files one posted item; the incoming model carries its delay in milliseconds in
        /// ExecuteTimeTick.
        /// </summary>
        private void ProcessADDEVENTMERGEINFO(DJEventHead head, Hashtable itemMap)
        {
            DJEventContent content = FenroDex.GetDJEventContent(head, itemMap);
            DJEventMergeInfo modelEventInfo = content.Obj as DJEventMergeInfo;
            string name = modelEventInfo.Key;
            DJEventMergeInfo mergeInfo = null;

            // The first item for a key creates the entry and its Obj seeds Obj, ObjFirst and
            // ObjLast; later items for the same key only update ObjLast.
            if (!m_eventMergeInfos.ContainsKey(modelEventInfo.Key))
            {
                DJEventMergeInfo newEventInfo = new DJEventMergeInfo();
                newEventInfo.Key = name;
                newEventInfo.Value = modelEventInfo.Value;
                newEventInfo.Obj = modelEventInfo.Obj;
                newEventInfo.ObjFirst = modelEventInfo.Obj;
                newEventInfo.ObjLast = modelEventInfo.Obj;
                newEventInfo.Processor = modelEventInfo.Processor;

                m_eventMergeInfos[name] = newEventInfo;
            }
            mergeInfo = m_eventMergeInfos[name] as DJEventMergeInfo;

            // The deadline is set only while the entry has no items, so the first item of a batch
            // fixes it and later items cannot push it back. Milliseconds become ticks by
            // multiplying by 10,000: a 500 ms delay adds 5,000,000 ticks.
            if (mergeInfo.Infos.Count == 0)
            {
                // With FirstRun the delay counts from the key's last delivery, so a key delivered
                // long ago or never (last tick 0) is due at the next check; otherwise it counts
                // from now.
                if (modelEventInfo.FirstRun)
                {
                    long lastTick = this.GetLastExecueTimeTick(name);
                    mergeInfo.ExecuteTimeTick = lastTick + modelEventInfo.ExecuteTimeTick * 10000;
                }
                else
                {
                    mergeInfo.ExecuteTimeTick = DateTime.Now.Ticks + modelEventInfo.ExecuteTimeTick * 10000;
                }
            }
            mergeInfo.ObjLast = modelEventInfo.Obj;
            mergeInfo.Infos.Add(modelEventInfo.Info);
        }

        /// <summary>
        /// An entry is due only when it holds at least one item and its deadline is strictly
        /// earlier than now.
        /// </summary>
        private bool CheckCanExecute(DJEventMergeInfo mergeInfo)
        {
            bool result = false;
            long currentTick = DateTime.Now.Ticks;

            if (mergeInfo.Infos.Count > 0)
            {
                if (mergeInfo.ExecuteTimeTick < currentTick)
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Delivers due entries grouped by the receiving processor's Code. Each processor gets one
        /// EVENTMERGEINFOS message listing an EVENTMERGEINFO content per due key, rather than one
        /// message per key.
        /// </summary>
        public void ProcessCheck()
        {
            long current = DateTime.Now.Ticks;
            List<string> removeKeys = new List<string>();

            if (m_eventMergeInfos.Count > 0)
            {
                Dictionary<int, IDJSendMessage> processorDict = new Dictionary<int, IDJSendMessage>();
                Dictionary<int, List<DJEventContent>> listDict = new Dictionary<int, List<DJEventContent>>();

                foreach (DictionaryEntry entry in m_eventMergeInfos)
                {
                    string key = entry.Key.ToString();
                    DJEventMergeInfo mergeInfo = entry.Value as DJEventMergeInfo;

                    if (this.CheckCanExecute(mergeInfo))
                    {
                        // Keys are collected here and removed after the loop, because removing
                        // from a Hashtable while enumerating it makes the enumerator throw.
                        removeKeys.Add(key);

                        DJEventMergeInfo newMerChannelInfo = mergeInfo.Clone();

                        // This delivery time is what FirstRun scheduling and ChecCanEventMerge
                        // read back.
                        this.SetLastExecueTimeTick(mergeInfo.Key, DateTime.Now.Ticks);
                        // The snapshot keeps the collected list while the live entry gets a fresh
                        // one, since Clone shares the Infos reference.
                        mergeInfo.Infos = new List<object>(); 

                        // The first processor seen for a code is the one messaged; items from
                        // another processor object with the same Code go out through that first
                        // one.
                        int code = mergeInfo.Processor.Code;
                        if (!processorDict.ContainsKey(code))
                        {
                            processorDict[code] = mergeInfo.Processor;
                        }

                        //create content
                        if (!listDict.ContainsKey(code))
                        {
                            listDict[code] = new List<DJEventContent>();
                        }

                        DJEventContent content = new DJEventContent();
                        content.Head.EventName = "EVENTMERGEINFO";
                        content.Obj = newMerChannelInfo;
                        listDict[code].Add(content);
                    }                    
                }

                foreach (String item in removeKeys)
                {
                    m_eventMergeInfos.Remove(item);
                }

                // Every code in processorDict also has a list in listDict, because both are filled
                // in the same step.
                foreach (var item in processorDict)
                {
                    int code = item.Key;
                    IDJSendMessage processor = item.Value;

                    if (listDict.ContainsKey(code))
                    {
                        DJEventContent content = new DJEventContent();
                        content.Head.EventName = "EVENTMERGEINFOS";
                        content.Obj = listDict[code];
                        processor.SendMessage(content);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false only when the key has no counted items and its last delivery plus delay
        /// (in milliseconds) is already past. With delay 1000 and a last delivery 20,000,000 ticks
        /// ago the deadline was 10,000,000 ticks ago, so the result is false. A nonzero counter
        /// always gives true.
        /// </summary>
        public bool ChecCanEventMerge(string key, long delay)
        {
            bool result = true;
            Object countObj = m_eventMergeCounts[key];
            int count = countObj == null ? 0 : (int)countObj;

            if (count == 0)
            {
                long lastTick = this.GetLastExecueTimeTick(key);
                long nextTime = lastTick + delay * 10000;

                if (nextTime < DateTime.Now.Ticks)
                {
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Missing keys read as 0, which makes FirstRun deadlines and ChecCanEventMerge treat the
        /// key as long overdue.
        /// </summary>
        private long GetLastExecueTimeTick(string key)
        {
            long lastTick = 0;
            Object tickObj = m_lastExecueTimeTicks[key];
            lastTick = tickObj == null ? 0 : (long)tickObj;

            return lastTick;
        }

        public void SetLastExecueTimeTick(string key, long tick)
        {
            lock (m_lastExecueTimeTicks)
            {
                m_lastExecueTimeTicks[key] = tick;
            }
        }

        /// <summary>
        /// Removes the entry's item count from its key's counter by adding the negated count; a
        /// null entry or list changes nothing.
        /// </summary>
        public void SetEventMergeCount(DJEventMergeInfo mergeInfo)
        {
            if (mergeInfo != null)
            {
                List<Object> items = mergeInfo.Infos;
                if (items != null)
                {
                    string key = mergeInfo.Key;
                    this.SetEventMergeCount(key, items.Count * -1);
                }
            }
        }

        /// <summary>
        /// Adds count to the key's counter under a lock, starting from 0 for a new key; e.g. a
        /// counter of 3 with count -2 becomes 1.
        /// </summary>
        private void SetEventMergeCount(string key, int count)
        {
            int currentCount = 0;

            lock (m_eventMergeCounts)
            {
                Object countObj = m_eventMergeCounts[key];
                if (countObj != null)
                {
                    currentCount = (int)countObj;
                }
                m_eventMergeCounts[key] = currentCount + count;
            }
        }

        /// <summary>
        /// Public posting entry point. It counts the item at once, then sends it as an
        /// ADDEVENTMERGEINFO event, which ProcessEvent later files into the pending entry. The
        /// delay is in milliseconds and rides in ExecuteTimeTick until it is converted. The result
        /// is true on every path shown.
        /// </summary>
        public bool AddEventMergeInfo(string key, string value, long delay, Object obj, Object info, IDJSendMessage processor, bool firstRun)
        {
            bool bOK = true;

            this.SetEventMergeCount(key, 1);

            DJEventMergeInfo mergeInfo = new DJEventMergeInfo();
            mergeInfo.Key = key;
            mergeInfo.Value = value;
            mergeInfo.Obj = obj;
            mergeInfo.Info = info;

            mergeInfo.FirstRun = firstRun;
            mergeInfo.Processor = processor;
            mergeInfo.ExecuteTimeTick = delay;

            DJEventContent content = new DJEventContent();
            content.Head.EventName = "ADDEVENTMERGEINFO";
            content.Obj = mergeInfo;
            this.SendMessage(content);

            return bOK;
        }
    }
}
