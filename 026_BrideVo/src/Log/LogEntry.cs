/*
 * Carries one log record (level, message or exception, and optional name/value properties) and
 * renders it as text for the sinks.
 */
using System;
using System.Collections.Specialized;
namespace BrideVo.Log
{
	public class LogEntry
	{
		/// <summary>
		/// Levels rise with severity; configured sinks accept entries whose level is at least their
		/// own.
		/// </summary>
		public const int LEVEL_INFO   = 0;
		public const int LEVEL_ERROR  = 1;
		public const int LEVEL_FATAL  = 2;

		public int       Level   = 0;
		public string    Message = "";
		public Exception Except  = null;
		public bool      NeedEncrypt = false;
		public NameValueCollection Properties = null;

		public override string ToString()
		{
			// An exception takes precedence, and Message is then not printed.
			if (Except != null)
			{
				return ExceptionFormater.Format(Except, Properties);
			}
			else
			{
				System.Text.StringBuilder builder = new System.Text.StringBuilder();
				builder.Append(Message);
				if (Properties != null)
				{
					builder.Append(Environment.NewLine);
					foreach (string key in Properties.Keys)
					{
						builder.AppendFormat("Property:[{0}]=[{1}]{2}", key, Properties[key], Environment.NewLine);
					}
				}
				return builder.ToString();
			}
		}

	}
}
