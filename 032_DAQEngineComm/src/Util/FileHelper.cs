/*
 * File helpers for reading a whole text file and for creating every missing folder on a path
 * before writing to it.
 */
using System;
using System.IO;
using System.Text;

namespace DAQEngineComm.Util
{
    public class FileHelper
    {
        public FileHelper()
        {
        }

        public static string ReadTextFile(string sFileName)
        {
            // Defaults to the code page 950 encoding.
            return ReadTextFile(sFileName, Encoding.GetEncoding(950));
        }

        public static string ReadTextFile(string sFileName, Encoding encoding)
        {
            StreamReader reader = new StreamReader(sFileName, encoding);
            string sTmp = reader.ReadToEnd();
            reader.Close();
            return sTmp;
        }

        /// <summary>
        /// Creates each directory on the full path up to the last backslash; the part after it is
        /// treated as a file name and not created. Example: C:\logs\a\x.log checks C:, C:\logs and
        /// C:\logs\a in that order. Creation errors are ignored.
        /// </summary>
        public static void EnsureFolderExists(string strFileName)
        {
            strFileName = System.IO.Path.GetFullPath(strFileName);

            int nStart = 0;
            while (true)
            {
                int n = strFileName.IndexOf('\\', nStart);
                if (n < 0)
                    return;
                string strDir = strFileName.Substring(0, n);

                if (Directory.Exists(strDir) == false)
                {
                    try
                    {
                        Directory.CreateDirectory(strDir);
                    }
                    catch (Exception ex)
                    {
                    }
                }
                nStart = n + 1;
            }
        }
    }
}
