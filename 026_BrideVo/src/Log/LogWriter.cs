/*
 * Appends text lines to files placed relative to the folder of the executing assembly, opening and
 * closing the file on each call. WriteWithTime stamps and optionally encrypts one message, then
 * hands it to Write. WriteMulti writes several lines in one open.
 */
using System.IO;
using System.Reflection;
using System.Text;
using BrideVo.Util;

namespace BrideVo.Log
{
	public class LogWriter
	{
		public static void WriteWithTime(string sFileName,
			bool fMilliSecond, string sFormat,bool NeedEncrypt, params object[] arg)
		{
			// The message is passed through string.Format only with arg; with no arg it is taken
			// as it is.
			string sMsg = arg.Length == 0 ? sFormat : string.Format(sFormat, arg);
			// The stamp has no date, e.g. 14:05:09 or, with fMilliSecond, 14:05:09:042.
			System.DateTime Now = System.DateTime.Now;
			string time;
			if (!fMilliSecond) {
				time = string.Format("{0:HH:mm:ss}", Now);
			} else {
				time = string.Format("{0:HH:mm:ss}:{1:000}", Now, Now.Millisecond);
			}
			sFormat = time + " " + sMsg;
		    // Lines go through Utils.Encrypt only when NeedEncrypt is set.
		    if (NeedEncrypt) {
		        sFormat = Utils.Encrypt(sFormat);
		    }
            // Passing the text as the argument of "{0}" keeps braces in the message from being
            // read as format items.
            Write(sFileName, "{0}", sFormat);
		}

        public static void Write(string sFileName, string sFormat, params object[] arg)
        {
			StreamWriter writer = null;

			try
			{
				string sCodeBase = Assembly.GetExecutingAssembly().CodeBase;
				if (sCodeBase.StartsWith("file:///"))
				{
					sCodeBase = sCodeBase.Substring(8);
				}
				sFileName = Path.Combine(Path.GetDirectoryName(sCodeBase), sFileName);

				try
				{
					// Appends in code page 950. If the folder is missing, it is created and the
					// open is tried once more.
					writer = new StreamWriter(sFileName, true, Encoding.GetEncoding(950));
				}
				catch (DirectoryNotFoundException)
				{
					DJLibrary.Utility.FileHelper.EnsureFolderExists(sFileName);
					writer = new StreamWriter(sFileName, true, Encoding.GetEncoding(950));
				}
				// Write formats sFormat with arg; with no arg the text is written as it is.
				if (arg.Length == 0)
					writer.WriteLine(sFormat);
				else
					writer.WriteLine(sFormat, arg);
			}
			finally
			{
				// The writer is closed even when the write throws, and the exception still reaches
				// the caller.
				if (writer != null)
				{
					writer.Close();
				}
				writer = null;
			}
		}

		public static void WriteMulti(string sFileName, string[] arrLines)
		{
			StreamWriter writer = null;

			try
			{
				string sCodeBase = Assembly.GetExecutingAssembly().CodeBase;
				if (sCodeBase.StartsWith("file:///"))
				{
					sCodeBase = sCodeBase.Substring(8);
				}
				sFileName = Path.Combine(Path.GetDirectoryName(sCodeBase), sFileName);

				try
				{
					writer = new StreamWriter(sFileName, true, Encoding.GetEncoding(950));
				}
				catch (DirectoryNotFoundException)
				{
					DJLibrary.Utility.FileHelper.EnsureFolderExists(sFileName);
					writer = new StreamWriter(sFileName, true, Encoding.GetEncoding(950));
				}

				foreach(string line in arrLines)
				{
					writer.WriteLine(line);
				}

			}
			finally
			{
				if (writer != null)
				{
					writer.Close();
				}
				writer = null;
			}
		}
	}
}
