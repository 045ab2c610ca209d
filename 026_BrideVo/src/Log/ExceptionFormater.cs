/*
 * Renders an exception and its whole InnerException chain as a multi-line text report. A header
 * gives the outermost message, the current time, machine name, app domain and any caller
 * properties. Each exception in the chain then gets a numbered section with its type, its public
 * property values and its stack trace. The one-argument Format calls the second overload with no
 * properties.
 */
using System;
using System.Text;
using System.Collections.Specialized;
using System.Reflection;

namespace BrideVo.Log
{
	public class ExceptionFormater
	{
		/// <summary>
		/// Underline written beneath each section title.
		/// </summary>
		private const string TEXT_SEPARATOR = "---------------------------------------";
		/// <summary>
		/// Formats an exception into a string
		/// </summary>
		/// <param name="currentException">Exception to format</param>
		/// <returns>Formated string</returns>
		public static string Format(Exception currentException)
		{
			return Format(currentException, null);
		}
	    /// <summary>
        /// Formats an exception into a string
        /// </summary>
        /// <param name="currentException">Exception to format</param>
        /// <param name="Properties">Custom logging property</param>
        /// <returns>Formated string</returns>
        public static string Format(Exception currentException, NameValueCollection Properties)
        {
            // currentException must not be null, since its Message is read first; Properties may
            // be null. Time is taken when formatting runs, not when the exception was thrown.
            StringBuilder builder = new StringBuilder();
            builder.AppendFormat(
                 "Exception:{0}{1}{1}",
                currentException.Message,
                Environment.NewLine);

            builder.AppendFormat("************* BEGIN EXCEPTION TRACE ************{0}{0}", Environment.NewLine);
            builder.AppendFormat("Time:{0}{1}", DateTime.Now.ToString(), Environment.NewLine);
            builder.AppendFormat("MachineName:{0}{1}", Environment.MachineName, Environment.NewLine);
            builder.AppendFormat("AppDomainName:{0}{1}", AppDomain.CurrentDomain.FriendlyName, Environment.NewLine);
            if (Properties != null)
            {
                foreach (string key in Properties.Keys)
                {
                    builder.AppendFormat("Property[{0}]:{1}{2}", key, Properties[key], Environment.NewLine);
                }
            }

            // Sections are numbered from 1 for the outermost exception. An exception wrapping one
            // inner exception gives sections 1) and 2), with the inner one last.
            int i = 1;
            do
            {
                builder.AppendFormat(
                    "{0}{0}{1}) Exception Information{0}{2}"
                    , Environment.NewLine
                    , i.ToString()
                    , TEXT_SEPARATOR);

                builder.AppendFormat("{0}Exception Type: {1}", Environment.NewLine, currentException.GetType().FullName);

                // Every public property is listed by reflection, including ones declared by
                // derived exception types. InnerException and StackTrace are skipped here because
                // the loop and the section below already cover them.
                PropertyInfo[] properties = currentException.GetType().GetProperties();
                foreach (PropertyInfo property in properties)
                {
                    //불필요 항목제거
                    if (property.Name == "InnerException" || property.Name == "StackTrace")
                        continue;

                    // Null values print as NULL; other values print through their ToString.
                    if (property.GetValue(currentException, null) == null)
                    {
                        builder.AppendFormat("{0}{1}: NULL", Environment.NewLine, property.Name);
                    }
                    else
                    {
                        builder.AppendFormat("{0}{1}: {2}", Environment.NewLine, property.Name,
                                             property.GetValue(currentException, null));
                    }
                }
                if (currentException.StackTrace != null)
                {
                    builder.AppendFormat("{0}{0}StackTrace Information{0}{1}", Environment.NewLine, TEXT_SEPARATOR);
                    builder.AppendFormat("{0}{1}", Environment.NewLine, currentException.StackTrace);
                }

                // Moves to the next inner exception; the loop ends after the innermost one.
                currentException = currentException.InnerException;
                ++i;
            } while (currentException != null);

            builder.AppendFormat("{0}{0}*************   END EXCEPTION TRACE ************{0}{0}", Environment.NewLine);

            return builder.ToString();
        }
	}
}
