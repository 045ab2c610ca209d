/*
 * A log record holding a level, a message, an optional exception and optional properties, rendered
 * to text by ToString.
 */
using System;
using System.Text;
using System.Collections.Specialized;

namespace DAQEngineComm.Util
{
	public class LogEntry
	{
		/// <summary>
		/// Levels rise with severity, and EventLogger compares entries against LEVEL_ERROR.
		/// </summary>
		public const int LEVEL_INFO = 0;
		public const int LEVEL_ERROR = 1;
		public const int LEVEL_FATAL = 2;

        public int Level = LEVEL_INFO;
		public System.Exception Except = null;
	    public String Message = "";
		public NameValueCollection Properties = null;

		public override string ToString()
		{
			// When an exception is set, Message is not printed; the exception report with its
			// properties replaces it.
			if (Except != null)
			{
				return ExceptionFormater.Format(Except, Properties);
			}
			else
			{
				StringBuilder buf = new StringBuilder();
				buf.Append(Message);
				
				if(Properties != null)
				{
					buf.Append(System.Environment.NewLine);
					foreach (string key in Properties.Keys)
					{
						// One line per property, after a line break that follows the message.
						buf.AppendFormat("Property:[{0}]=[{1}]{2}", key, Properties[key], System.Environment.NewLine);
					}
				}

				return buf.ToString();
			}
		}
	}
}
