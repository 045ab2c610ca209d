/*
 * Buffers log lines in memory and appends them to disk in batches: every m_nFlushFreq seconds from
 * a System.Threading.Timer, and once more on Dispose. When daily mode is on, lines are grouped by
 * calendar day. Before Log.WriteMulti appends a group, the ${DATE} token in the file name is
 * replaced with that day as yyyyMMdd.
 */
using System;
using System.Threading;
using System.Collections;

namespace DAQEngineComm.Util
{
	public class BkLogFile
	{
		protected Timer m_timer;
		protected string m_strFileName = "";
		/// <summary>
		/// Flush interval in seconds. Start raises zero or negative values to 1.
		/// </summary>
		protected int m_nFlushFreq = 60;
		/// <summary>
		/// When true, each line goes to the file for the day it was written. When false, all
		/// buffered lines go to the file for the day of the flush.
		/// </summary>
		protected bool m_fDaily = true;

		/// <summary>
		/// LogData groups, newest last. The whole list is swapped for a new one under m_lock on
		/// each flush.
		/// </summary>
		protected ArrayList m_arrLD = new ArrayList();
		protected object	m_lock = new object();

		public BkLogFile(string strFileName)
		{
			m_strFileName = strFileName;

			Start();
		}
		public BkLogFile(string strFileName,int nFlushFreq)
		{
			m_strFileName = strFileName;
			m_nFlushFreq = nFlushFreq;

			Start();
		}
		public BkLogFile(string strFileName,int nFlushFreq,bool fDaily)
		{
			m_strFileName = strFileName;
			m_nFlushFreq = nFlushFreq;
			m_fDaily = fDaily;
			Start();
		}

		~BkLogFile()
		{
			Dispose();
		}

		public void Dispose()
		{
			Stop();
		}

		public void Write(string strFormat, params object[] arg)
		{
			// With no arguments the text is stored as given, so braces in it are not treated as
			// format items.
			if(arg.Length == 0)
			{
				AddLog(strFormat);
				return;
			}

			string strText = string.Format(strFormat,arg);
			AddLog(strText);
		}

		public void WriteWithTime(string strFormat, params object[] arg)
		{
			string strText = string.Format(strFormat,arg);
            DateTime now = System.DateTime.Now;
            string strTime=now.ToString("HH:mm:ss.fff");
			AddLog(strTime + " " + strText);
		}

		private void Start()
		{
			if (m_nFlushFreq <= 0)
			{
				m_nFlushFreq = 1;
			}

			// The first flush comes after one full interval, then repeats at that interval.
			m_timer = new Timer(new TimerCallback(OnTimer),this,m_nFlushFreq * 1000,m_nFlushFreq * 1000);
		}

		private void Stop()
		{
            try
            {
                if (m_timer != null)
                {
                    m_timer.Dispose();
                }
            }
            catch (Exception ex){ }
            finally
            {
                m_timer = null;
            }

            // Writes whatever is still buffered after the timer is gone.
            Flush();
		}

		private void Flush()
		{
			ArrayList arrLD = null;

			lock(m_lock)
			{
				if (m_arrLD.Count == 0)
				{
					return;
				}

				// Swapping the list keeps the lock short. File writes happen outside it, while new
				// lines go into the fresh list.
				arrLD = m_arrLD;
				m_arrLD = new ArrayList();
			}

			if(arrLD == null)
			{
				return;
			}
	
			foreach(LogData ld in arrLD)
			{
				if(ld.Logs.Count == 0)
				{
					continue;
				}

				DateTime Date = DateTime.Today;
				
				if(m_fDaily)
				{
					Date = ld.Date;
				}

				string strFileName = m_strFileName.Replace("${DATE}",Date.ToString("yyyyMMdd"));
				try
				{
                    Log.WriteMulti(strFileName, (string[])ld.Logs.ToArray(typeof(string)));
				}
				catch(Exception ex)
				{
                    Logger.LogException(ex);
				}
			}
		}

		private void AddLog(string strText)
		{
			lock(m_lock)
			{
				if (m_arrLD.Count == 0)
				{
					CreateNewLogData();
				}
				else if(m_fDaily)
				{
					// A date change since the last group starts a new group, so lines written
					// either side of midnight land in separate files.
					if (DateTime.Today.Date != ((LogData)m_arrLD[m_arrLD.Count-1]).Date.Date)
					{
						CreateNewLogData();
					}
				}

				((LogData)m_arrLD[m_arrLD.Count-1]).Logs.Add(strText);
			}
		}

		private void CreateNewLogData()
		{
			LogData ld = new LogData();
			ld.Date = DateTime.Today;
			m_arrLD.Add(ld);
		}

		private void OnTimer(Object objSender)
		{
			Timer timer = m_timer;
			if (timer == null)
			{
				return;
			}
			try
			{
				// Periodic firing is paused during the flush so a slow write does not overlap the
				// next tick. It is then restarted for a full interval.
				timer.Change(Timeout.Infinite,m_nFlushFreq * 1000);
				Flush();
				timer.Change(m_nFlushFreq * 1000,m_nFlushFreq * 1000);
			}
			catch (ObjectDisposedException)
			{
			}
		}

		private class LogData
		{
			public DateTime Date;
			public ArrayList Logs = new ArrayList();
		}

	}
}
