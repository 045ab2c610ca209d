/*
 * Broadcasts events by name to registered observers. AddEventListen creates one DJSubject per
 * event name on first use, and ServiceTask notifies that name's subject with the head and item
 * map. One lock on the dictionary covers registration, removal and notification. Observers
 * therefore run while it is held, and a listener being added waits for a broadcast in progress.
 */
using System.Collections.Generic;
using System.Collections;

namespace ZentaVio
{
    public class DJEventSupplier : DJEventBasicTask, IDJEventSupplier
    {
        private Dictionary<string, DJSubject> m_subjectDic = new Dictionary<string, DJSubject>();

        #region 覆盖方法
        //远程调用方法
        public override int ServiceTask()
        {
            Measure.Start(0);

            // Events with no subject are dropped; DJ_OK is returned either way.
            lock (m_subjectDic)
            {
                string eventName = m_content.Head.EventName;
                if (m_subjectDic.ContainsKey(eventName))
                {
                    Hashtable itemMap = FenroDex.GetDJEventItemMap(m_content);
                    m_subjectDic[eventName].Notify(m_content.Head, itemMap);    //加入事件广播,注-调试时候可以修改传过来的数据
                }
            }

            Measure.Stop(0);

            return DJConstant.DJ_OK;
        }
        #endregion

        //exterbal can call
        public int AddEventListen(string eventName, IDJObserver observer, object obj)
        {
            int rtnVaue = 0;

            lock (m_subjectDic)
            {
                DJSubject subject;
                if (m_subjectDic.ContainsKey(eventName))
                {
                    subject = m_subjectDic[eventName];                    
                }
                else
                {
                    subject = new DJSubject();
                    m_subjectDic.Add(eventName, subject);
                }

                // Returns whatever AddObserver reports for this subject.
                rtnVaue = subject.AddObserver(observer);
            }
            
            return rtnVaue;
        }

        public int RemoveEventListen(string eventName, IDJObserver observer, object obj)
        {
            lock (m_subjectDic)
            {
                // A subject stays in the dictionary after its last observer is removed.
                if (m_subjectDic.ContainsKey(eventName))
                {
                    m_subjectDic[eventName].RemoveObserver(observer);
                }
            }

            return DJConstant.DJ_OK;
        }
    }
}
