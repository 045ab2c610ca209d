/*
 * Keeps timing statistics per slot. Each DJPerformanceInfo holds the count, last duration,
 * minimum, maximum and sum for one measured operation, in the units of the ticks passed in
 * (DateTime ticks by default). DJPerformanceMeasure owns a fixed array of slots. A caller brackets
 * an operation with Start and Stop on the same index, and Stop derives the duration from the begin
 * tick that Start stored. The GetMonitorInfo overloads write slots as attribute text: slot 0
 * unnumbered, later slots with their index, optionally with a suffix.
 */
using System;
using System.Linq;
using System.Text;

namespace ZentaVio
{
    public class DJPerformanceInfo
    {
        /// <summary>
        /// Number of completed Stop calls for this slot.
        /// </summary>
        public long Count;
        /// <summary>
        /// Duration of the most recent Stop, computed as LastEnd minus LastBegin.
        /// </summary>
        public long Last;
        /// <summary>
        /// Tick set by the last Start. Stop does not clear it, so a second Stop without a new Start
        /// measures from the same begin.
        /// </summary>
        public long LastBegin;
        /// <summary>
        /// Tick of the last Stop. A value of 0 means the slot never stopped, and the monitor output
        /// then shows 0 instead of a date.
        /// </summary>
        public long LastEnd;

        /// <summary>
        /// Taken from the first Stop's duration and only lowered afterwards; before any Stop it
        /// reads 0.
        /// </summary>
        public long Min;
        /// <summary>
        /// Starts at 0 and only ever rises.
        /// </summary>
        public long Max;
        /// <summary>
        /// Running total of all durations; dividing by Count gives the mean.
        /// </summary>
        public long Sum;
    }

    public class DJPerformanceMeasure : DJDisposable
    {
        /// <summary>
        /// The length fixed in the constructor is the bound that every index check tests against.
        /// </summary>
        private DJPerformanceInfo[] m_infoArray;
        public DJPerformanceInfo[] InfoArray
        {
            get { return m_infoArray; }
        }

        private object m_lockObj = new object();

        /// <summary>
        /// Creates size slots with all fields at zero. A size of 0 makes every Start, Stop and Item
        /// call return its failure value.
        /// </summary>
        public DJPerformanceMeasure(int size)
        {
            m_infoArray = new DJPerformanceInfo[size];
            for (int j = 0; j < size; j++)
            {
                m_infoArray[j] = new DJPerformanceInfo();
            }
        }


        /// <summary>
        /// Releases the slot array reference before the base disposal runs.
        /// </summary>
        public override void  DisposeManaged()
        {
            m_infoArray = null;
            base.DisposeManaged();
        }
 


        public int Start(int idx = 0)
        {
            return Start(idx, DateTime.Now.Ticks);
        }

        /// <summary>
        /// Returns 0 without changing anything when idx is past the end; for example, idx 3 with 3
        /// slots fails because 3 + 1 &gt; 3. Otherwise it stores tick as the begin time atomically
        /// and returns 1.
        /// </summary>
        public int Start(int idx, long tick)
        {
            if (idx + 1 > m_infoArray.Length)
            {
                return 0;
            }

            // item
            DJPerformanceInfo info = m_infoArray[idx];

            // lock 
            System.Threading.Interlocked.Exchange(ref info.LastBegin, tick);
            return 1;
        }

        public int Stop(int idx = 0)
        {
            return Stop(idx, DateTime.Now.Ticks);
        }
        
        /// <summary>
        /// Returns 0 for an index past the end. Otherwise it counts the call, takes tick minus
        /// LastBegin as the duration, and folds that into Sum, Min and Max. For example, begin 1000
        /// and tick 1600 on a first Stop give Count 1, Last 600, Min 600, Max 600 and Sum 600.
        /// </summary>
        public int Stop(int idx, long tick)
        {
            if (idx + 1 > m_infoArray.Length)
            {
                return 0;
            }

            // item
            DJPerformanceInfo info = m_infoArray[idx];

            // lock 
            FenroDex.IncrementLong(ref info.Count);
            info.LastEnd = tick;
            info.Last = info.LastEnd - info.LastBegin;
            FenroDex.IncrementLong(ref info.Sum, info.Last);

            // min+max
            info.Min = (info.Count == 1) ? info.Last : Math.Min(info.Min, info.Last);
            info.Max = Math.Max(info.Max, info.Last);
            return 1;
        }

        /// <summary>
        /// Returns the slot object itself rather than a snapshot, or null for an index past the
        /// end.
        /// </summary>
        public DJPerformanceInfo Item(int idx)
        {
            DJPerformanceInfo info = null;
            if (idx + 1 > m_infoArray.Length)
            {
                return info;
            }

            // item
            info = m_infoArray[idx];
            return info;
        }

        /// <summary>
        /// Writes every slot as attributes. Slot 0 uses plain names such as PerfCount, and slot j
        /// uses names with j appended, so index 2 gives PerfCount2.
        /// </summary>
        public virtual int GetMonitorInfo(StringBuilder mesg, int type)
        {
            int rtn = 1;

            // info
            for (int j = 0; j < m_infoArray.Length; j++)
            {
                // endtime
                string endTime = "0";
                // Only a slot that has stopped at least once gets its end tick turned into date
                // text.
                if (m_infoArray[j].LastEnd != 0)
                {
                    DateTime endDateTime = new DateTime(m_infoArray[j].LastEnd);
                    endTime = DJDateInfo.GetDateTimeInfo(endDateTime);
                }

                // context
                if (j == 0)
                {
                    mesg.AppendFormat(" PerfCount='{0}'", m_infoArray[j].Count.ToString());
                    mesg.AppendFormat(" PerfLast='{0}'", m_infoArray[j].Last.ToString());
                    mesg.AppendFormat(" PerfMin='{0}'", m_infoArray[j].Min.ToString());
                    mesg.AppendFormat(" PerfMax='{0}'", m_infoArray[j].Max.ToString());
                    mesg.AppendFormat(" PerfSum='{0}'", m_infoArray[j].Sum.ToString());
                    mesg.AppendFormat(" PerfLastEnd='{0}'", endTime);
                }
                else
                {
                    mesg.AppendFormat(" PerfCount{0}='{1}'", j, m_infoArray[j].Count.ToString());
                    mesg.AppendFormat(" PerfLast{0}='{1}'", j, m_infoArray[j].Last.ToString());
                    mesg.AppendFormat(" PerfMin{0}='{1}'", j, m_infoArray[j].Min.ToString());
                    mesg.AppendFormat(" PerfMax{0}='{1}'", j, m_infoArray[j].Max.ToString());
                    mesg.AppendFormat(" PerfSum{0}='{1}'", j, m_infoArray[j].Sum.ToString());
                    mesg.AppendFormat(" PerfLastEnd{0}='{1}'", j, endTime);
                }
            }

            return rtn;
        }

        /// <summary>
        /// Writes one slot with unnumbered attribute names. An index past the end writes nothing
        /// and still returns 1.
        /// </summary>
        public virtual int GetMonitorInfo(StringBuilder mesg, int type, int index)
        {
            int rtn = 1;

            // info
            DJPerformanceInfo info = null;
            if (index + 1 > m_infoArray.Length)
            {
                return rtn;
            }

            // item
            info = m_infoArray[index];

            if (info != null)
            {
                // endtime
                string endTime = "0";
                if (info.LastEnd != 0)
                {
                    DateTime endDateTime = new DateTime(info.LastEnd);
                    endTime = DJDateInfo.GetDateTimeInfo(endDateTime);
                }

                // context
                mesg.AppendFormat(" PerfCount='{0}'", info.Count.ToString());
                mesg.AppendFormat(" PerfLast='{0}'", info.Last.ToString());
                mesg.AppendFormat(" PerfMin='{0}'", info.Min.ToString());
                mesg.AppendFormat(" PerfMax='{0}'", info.Max.ToString());
                mesg.AppendFormat(" PerfSum='{0}'", info.Sum.ToString());
                mesg.AppendFormat(" PerfLastEnd='{0}'", endTime);
            }

            return rtn;
        }

        /// <summary>
        /// Works like the all-slots form but places suffix before the slot number. For example,
        /// suffix A gives PerfCountA for slot 0 and PerfCountA1 for slot 1.
        /// </summary>
        public virtual int GetMonitorInfo(StringBuilder mesg, int type, string suffix)
        {
            int rtn = 1;

            // info
            for (int j = 0; j < m_infoArray.Length; j++)
            {
                // endtime
                string endTime = "0";
                if (m_infoArray[j].LastEnd != 0)
                {
                    DateTime endDateTime = new DateTime(m_infoArray[j].LastEnd);
                    endTime = DJDateInfo.GetDateTimeInfo(endDateTime);
                }

                // context
                if (j == 0)
                {
                    mesg.AppendFormat(" PerfCount{0}='{1}'", suffix, m_infoArray[j].Count.ToString());
                    mesg.AppendFormat(" PerfLast{0}='{1}'", suffix, m_infoArray[j].Last.ToString());
                    mesg.AppendFormat(" PerfMin{0}='{1}'", suffix, m_infoArray[j].Min.ToString());
                    mesg.AppendFormat(" PerfMax{0}='{1}'", suffix, m_infoArray[j].Max.ToString());
                    mesg.AppendFormat(" PerfSum{0}='{1}'", suffix, m_infoArray[j].Sum.ToString());
                    mesg.AppendFormat(" PerfLastEnd{0}='{1}'", suffix, endTime);
                }
                else
                {
                    mesg.AppendFormat(" PerfCount{0}{1}='{2}'", suffix, j, m_infoArray[j].Count.ToString());
                    mesg.AppendFormat(" PerfLast{0}{1}='{2}'", suffix, j, m_infoArray[j].Last.ToString());
                    mesg.AppendFormat(" PerfMin{0}{1}='{2}'", suffix, j, m_infoArray[j].Min.ToString());
                    mesg.AppendFormat(" PerfMax{0}{1}='{2}'", suffix, j, m_infoArray[j].Max.ToString());
                    mesg.AppendFormat(" PerfSum{0}{1}='{2}'", suffix, j, m_infoArray[j].Sum.ToString());
                    mesg.AppendFormat(" PerfLastEnd{0}{1}='{2}'", suffix, j, endTime);
                }
            }

            return rtn;
        }

        /// <summary>
        /// Writes one slot with suffix appended and no number. An index past the end writes nothing
        /// but still returns 1.
        /// </summary>
        public virtual int GetMonitorInfo(StringBuilder mesg, int type, int index, string suffix)
        {
            int rtn = 1;

            // info
            DJPerformanceInfo info = null;
            if (index + 1 > m_infoArray.Length)
            {
                return rtn;
            }

            // item
            info = m_infoArray[index];

            if (info != null)
            {
                // endtime
                string endTime = "0";
                if (info.LastEnd != 0)
                {
                    DateTime endDateTime = new DateTime(info.LastEnd);
                    endTime = DJDateInfo.GetDateTimeInfo(endDateTime);
                }

                // context
                mesg.AppendFormat(" PerfCount{0}='{1}'", suffix, info.Count.ToString());
                mesg.AppendFormat(" PerfLast{0}='{1}'", suffix, info.Last.ToString());
                mesg.AppendFormat(" PerfMin{0}='{1}'", suffix, info.Min.ToString());
                mesg.AppendFormat(" PerfMax{0}='{1}'", suffix, info.Max.ToString());
                mesg.AppendFormat(" PerfSum{0}='{1}'", suffix, info.Sum.ToString());
                mesg.AppendFormat(" PerfLastEnd{0}='{1}'", suffix, endTime);
            }

            return rtn;
        }
    }



}
