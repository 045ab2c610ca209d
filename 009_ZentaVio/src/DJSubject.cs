/*
 * Keeps a list of observers and forwards each event to those that accept it. AddObserver and
 * RemoveObserver return 1 on a change and 0 when there is nothing to do. Notify asks each
 * observer's Filter, then calls Update only on acceptance.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace ZentaVio
{
    /// <summary>
    /// class DJSubject
    /// </summary>
    public class DJSubject : IDJSubject
    {
        /// <summary>
        /// observerList
        /// </summary>
        private List<IDJObserver> m_observerList = new List<IDJObserver>();

        /// <summary>
        /// observerList
        /// </summary>
        public List<IDJObserver> ObserverList
        {
            get
            {
                return m_observerList;
            }
        }

        /// <summary>
        /// 加入觀察者
        /// </summary>
        /// <param name="observer"></param>
        /// <returns></returns>
        public int AddObserver(IDJObserver observer)
        {            
            int retCode = 1;
            // Duplicates are refused, so an observer is notified at most once per event.
            if (!m_observerList.Contains(observer))
            {               
                m_observerList.Add(observer);
            }
            else
            {
                retCode = 0;
            }
            return retCode;
        }

        /// <summary>
        /// 移除觀察者
        /// </summary>
        /// <param name="observer"></param>
        /// <returns></returns>
        public int RemoveObserver(IDJObserver observer)
        {            
            int retCode = 1;
            // Removing an observer that was never added returns 0 and changes nothing.
            if (m_observerList.Contains(observer))
            {
                m_observerList.Remove(observer);
            }
            else
            {
                retCode = 0;
            }
            return retCode;    
        }

        /// <summary>
        /// 通知觀察者
        /// </summary>
        /// <param name="head"></param>
        /// <param name="itemMap"></param>
        public void Notify(DJEventHead head, Hashtable itemMap)
        {
            // Observers are visited in the order they were added; the list has no lock, so adding
            // or removing during Notify can break the enumeration.
            foreach (var observer in m_observerList)
            {
                if (observer.Filter(head, itemMap))
                {
                    observer.Update(head, itemMap);

                }                
            }            
        }
    }
}
