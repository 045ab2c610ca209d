/*
 * Buffers log lines in memory and writes them to disk on a background timer, so callers of Write
 * and WriteWithTime only hold a short lock and never wait on file I/O. AddLog appends each line to
 * the newest LogData group. It starts a new group when the buffer is empty or, in daily mode, when
 * the day has changed. Every m_nFlushFreq seconds OnTimer pauses the timer, and Flush swaps the
 * buffer out under the lock. Flush then writes each group through LogWriter.WriteMulti to a file
 * named from m_strFileName with the date filled in, and the timer is re-armed. Dispose, also
 * reached from the finalizer, stops the timer and flushes whatever is left.
 */
using System;
using System.Collections;
using System.Threading;
using BrideVo.Util;

namespace BrideVo.Log
{
    public class BkLogFile
    {
        /// <summary>
        /// Path template; each "${DATE}" in it is replaced by a date formatted as yyyyMMdd when
        /// flushing.
        /// </summary>
        protected string m_strFileName = "";
        /// <summary>
        /// Flush period in seconds; Start raises zero or negative values to 1.
        /// </summary>
        protected int m_nFlushFreq = 60;    // 一分鐘  
        /// <summary>
        /// When true, lines are grouped by the day they were written and each group goes to the
        /// file for that day; when false, every flush uses the date of the flush.
        /// </summary>
        protected bool m_fDaily = true;
        protected Timer m_timer = null;

        /// <summary>
        /// Pending LogData groups in the order they were written; guarded by m_lock and replaced
        /// wholesale by Flush.
        /// </summary>
        protected ArrayList m_arrLD = new ArrayList();
        protected object m_lock = new object();
        protected bool m_LogEncrypt;

        //////////////////////////////////////////////////////////////////////////

        public BkLogFile(string strFileName)
        {
            m_strFileName = strFileName;
            Start();
        }

        public BkLogFile(string strFileName, int nFlushFreq)
        {
            m_strFileName = strFileName;
            m_nFlushFreq = nFlushFreq;
            Start();
        }

        public BkLogFile(string strFileName, int nFlushFreq, bool fDaily)
        {
            m_strFileName = strFileName;
            m_nFlushFreq = nFlushFreq;
            m_fDaily = fDaily;
            Start();
        }

        public BkLogFile(string strFileName, int nFlushFreq, bool fDaily, bool LogEncrypt)
        {
            m_strFileName = strFileName;
            m_nFlushFreq = nFlushFreq;
            m_fDaily = fDaily;
            this.m_LogEncrypt = LogEncrypt;
            Start();
        }

        ~BkLogFile()
        {
            Dispose();
        }

        //////////////////////////////////////////////////////////////////////////

        public void Dispose()
        {
            Stop();
        }

        /// <summary>
        /// With no arguments the text is logged as is, so braces in it are not read as format items
        /// and cannot make string.Format throw.
        /// </summary>
        public void Write(string strFormat, params object[] arg)
        {
            if (arg.Length == 0)
            {
                AddLog(strFormat);
                return;
            }

            string strText = string.Format(strFormat, arg);
            AddLog(strText);
        }

        public void WriteWithTime(string strFormat, params object[] arg)
        {
            string strText = (arg.Length == 0 ? strFormat : string.Format(strFormat, arg));
            DateTime dt = DateTime.Now;
            string timeStr = dt.ToString("HH:mm:ss");
            // In encrypted mode the time and text are joined without a space, and a newline is
            // added before the whole line is passed to Utils.Encrypt.
            if (m_LogEncrypt == false)
                AddLog(timeStr + " " + strText);
            else
                AddLog(Utils.Encrypt(timeStr + strText + Environment.NewLine));
        }
        //////////////////////////////////////////////////////////////////////////

        void Start()
        {
            // Check
            if (m_nFlushFreq <= 0)
                m_nFlushFreq = 1;

            // The first due time and the period are both the flush interval, so the first flush
            // comes one interval after construction, not at once.
            m_timer = new Timer(new TimerCallback(OnTimer), this, m_nFlushFreq * 1000, m_nFlushFreq * 1000);
        }

        void Stop()
        {
            try
            {
                // Disposal errors are ignored; clearing m_timer in finally makes any callback
                // still in flight return early in OnTimer.
                if (m_timer != null) m_timer.Dispose();
            }
            catch (Exception)
            {

            }
            finally
            {
                m_timer = null;
            }

            // A final flush after the timer is gone writes the lines that were still buffered.
            Flush();
        }

        void Flush()
        {
            ArrayList arrList = null;
            lock (m_lock)
            {
                if (m_arrLD.Count == 0)
                    return;

                // Swapping in a fresh list under the lock lets writers keep adding lines while the
                // old groups are written outside the lock.
                arrList = m_arrLD;
                m_arrLD = new ArrayList();
            }

            if (arrList == null)
                return;

            foreach (LogData ld in arrList)
            {
                if (ld.Logs.Count == 0) continue;

                DateTime date;

                if (m_fDaily)
                    date = ld.Date;
                else
                    date = DateTime.Today;

                // For example "app_${DATE}.log" becomes app_ followed by the eight digits of year,
                // month and day; a name without the token is used unchanged.
                string strFileName = m_strFileName.Replace("${DATE}", date.ToString("yyyyMMdd"));

                try
                {
                    LogWriter.WriteMulti(strFileName, (string[])ld.Logs.ToArray(typeof(string)));
                }
                catch (Exception e)
                {
                    // A failed write is reported, and the loop goes on with the remaining groups.
                    Logger.LogException(e);
                }
            }
        }

        void AddLog(string strText)
        {
            lock (m_lock)
            {
                // The first line after a flush always opens a group. Otherwise, in daily mode, a
                // new group starts once today differs from the last group's date, so lines
                // buffered across midnight go to two files.
                if (m_arrLD.Count == 0)
                {
                    CreateNewLogData();
                }
                else if (m_fDaily)
                {
                    DateTime dt = DateTime.Today.Date;
                    DateTime log_dt = ((LogData)m_arrLD[m_arrLD.Count - 1]).Date.Date;

                    if (dt != log_dt)
                    {
                        CreateNewLogData();
                    }
                }

                ((LogData)m_arrLD[m_arrLD.Count - 1]).Logs.Add(strText);
            }
        }

        void CreateNewLogData()
        {
            LogData ld = new LogData();
            ld.Date = DateTime.Today;
            m_arrLD.Add(ld);
        }

        /// <summary>
        /// Runs on a thread-pool thread, with this object passed as the state.
        /// </summary>
        void OnTimer(object objSender)
        {
            Timer timer = m_timer;
            if (timer == null)
                return;

            try
            {
                // A due time of -1 stops further ticks while Flush runs, so a slow write cannot
                // overlap the next tick; ObjectDisposedException means Stop disposed the timer
                // meanwhile.
                timer.Change(-1, m_nFlushFreq * 1000);
            }
            catch (ObjectDisposedException)
            {
                return;
            }

            Flush();

            try
            {
                // Re-arms the timer for the next interval once the flush is done.
                timer.Change(m_nFlushFreq * 1000, m_nFlushFreq * 1000);
            }
            catch (ObjectDisposedException)
            {
            }
        }

        //////////////////////////////////////////////////////////////////////////
        class LogData
        {
            /// <summary>
            /// Day the group was opened, taken from DateTime.Today.
            /// </summary>
            public DateTime Date;
            public ArrayList Logs = new ArrayList();
        }
    }
}
