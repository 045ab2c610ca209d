/*
 * Appends text lines to files whose names are resolved against the directory of the executing
 * assembly, using the code page 950 encoding. Each call opens the file for append, writes, and
 * closes it. If the folder is missing, FileHelper creates the folders and the open is tried once
 * more.
 */
using System;
using System.IO;
using System.Text;
using System.Reflection;

namespace DAQEngineComm.Util
{
    public class Log
    {
        public static void WriteWithTime(string sFileName, bool fMilliSecond, string sFormat, params object[] arg)
        {
            string sText = string.Format(sFormat, arg);
            DateTime now = System.DateTime.Now;
            string sTime;
            // Example: 7 ms past the second prints as HH:mm:ss:007, with a colon before the
            // milliseconds.
            if (fMilliSecond)
                sTime = string.Format("{0:HH:mm:ss}:{1:000}", now, now.Millisecond);
            else
                sTime = string.Format("{0:HH:mm:ss}", now);

            // The text is already formatted and is passed as an argument, so braces in it are not
            // parsed again.
            Write(sFileName, "{0} {1}", sTime, sText);
        }

        public static void Write(string sFileName, string sFormat, params object[] arg)
        {
            StreamWriter sw = null;
            try
            {
                string strCodebase = Assembly.GetExecutingAssembly().CodeBase;
                if (strCodebase.StartsWith("file:///"))
                    strCodebase = strCodebase.Substring(8);
                sFileName = Path.Combine(Path.GetDirectoryName(strCodebase), sFileName);

                try
                {
                    sw = new StreamWriter(sFileName, true, Encoding.GetEncoding(950));
                }
                catch (DirectoryNotFoundException ex)
                {
                    FileHelper.EnsureFolderExists(sFileName);
                    sw = new StreamWriter(sFileName, true, Encoding.GetEncoding(950));
                }
                
                // Formatting happens here, so sFormat must be a valid format string for arg.
                sw.WriteLine(sFormat, arg);
            }
            finally
            {
                if (sw != null)
                    sw.Close();
                sw = null;
            }
        }

        public static void WriteMulti(string sFileName, string[] arrLines)
        {
            StreamWriter sw = null;
            try
            {
                string strCodebase = Assembly.GetExecutingAssembly().CodeBase;
                if (strCodebase.StartsWith("file:///"))
                    strCodebase = strCodebase.Substring(8);
                sFileName = Path.Combine(Path.GetDirectoryName(strCodebase), sFileName);

                try
                {
                    sw = new StreamWriter(sFileName, true, Encoding.GetEncoding(950));
                }
                catch (DirectoryNotFoundException ex)
                {
                    FileHelper.EnsureFolderExists(sFileName);
                    sw = new StreamWriter(sFileName, true, Encoding.GetEncoding(950));
                }

                foreach (string sLine in arrLines)
                    sw.WriteLine(sLine);
            }
            finally
            {
                if (sw != null)
                    sw.Close();
                sw = null;
            }
        }
    }
}
