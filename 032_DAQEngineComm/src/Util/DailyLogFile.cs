/*
 * Builds a per-day log file path from a folder and a prefix.
 */
using System;

namespace DAQEngineComm.Util
{
    public class DailyLogFile
    {
        string m_sFolder;
        string m_sPrefix;

        public string Folder
        {
            get { return m_sFolder; }
            set { m_sFolder = value; }
        }
        public string Prefix
        {
            get { return m_sPrefix; }
            set { m_sPrefix = value; }
        }

        public DailyLogFile()
        {
            m_sFolder = ".";
            m_sPrefix = "";
        }

        public DailyLogFile(string sFolder, string sPrefix)
        {
            m_sFolder = sFolder;
            m_sPrefix = sPrefix;
        }

        public string GetFileName()
        {
            // The path is the folder, a backslash, the prefix, today's date as yyyyMMdd, then
            // ".log". The default constructor uses the current directory ".".
            return String.Format("{0}\\{1}{2:yyyyMMdd}.log", m_sFolder, m_sPrefix, DateTime.Today);
        }

    }
}
