/*
 * Turns an exception and its chain of inner exceptions into a multi-line text report for logs. A
 * header holds the message, time, machine name, app domain name and any caller properties. Then
 * comes one numbered section per exception in the chain, listing its type, each public property
 * found by reflection, and its stack trace.
 */
using System;
using System.Text;
using System.Reflection;
using System.Collections.Specialized;

namespace DAQEngineComm.Util
{
    public class ExceptionFormater
    {
        public ExceptionFormater()
        {
        }

        public static String Format(Exception  currentException)
        {
            // Same report without extra properties.
            return Format(currentException,null);
        }

        const String TEXT_SEPARATOR = "---------------------------------------";
        /// <summary>
        /// A null exception throws NullReferenceException when its Message is read.
        /// </summary>
        public static String Format(Exception  currentException, NameValueCollection  Properties)
        {
            StringBuilder  txtBuffer = new StringBuilder();

            txtBuffer.AppendFormat("Exception:{0}{1}{1}",
                currentException.Message,Environment.NewLine);

            txtBuffer.AppendFormat("************* BEGIN EXCEPTION TRACE ************{0}{0}",
                Environment.NewLine);

            txtBuffer.AppendFormat("Time:{0}{1}", DateTime.Now.ToString(),
                Environment.NewLine);
            
            txtBuffer.AppendFormat("MachineName:{0}{1}", Environment.MachineName,
                Environment.NewLine);
            

            txtBuffer.AppendFormat("AppDomainName:{0}{1}", AppDomain.CurrentDomain.FriendlyName,
                Environment.NewLine);
            
            if (Properties != null)
            {
                foreach (string strKey in Properties.Keys)
                {
                    txtBuffer.AppendFormat("Property[{0}]:{1}{2}", strKey,Properties[strKey],
                        Environment.NewLine);
                }
            }

            // Sections are numbered from 1 down the chain, so an exception with one inner
            // exception yields sections 1) and 2).
            int exceptionDepth = 1;
            do
            {
                txtBuffer.AppendFormat("{0}{0}{1}) Exception Information{0}{2}",
                    Environment.NewLine,exceptionDepth.ToString(),TEXT_SEPARATOR);

                txtBuffer.AppendFormat("{0}Exception Type: {1}",
                    Environment.NewLine, currentException.GetType().FullName);

                foreach (PropertyInfo propertyInfo in currentException.GetType().GetProperties())
                {
                    // InnerException is skipped because the loop prints it as its own section.
                    // StackTrace is skipped because it gets its own block below.
                    if (propertyInfo.Name != "InnerException" &&
                        propertyInfo.Name != "StackTrace")
                    {
                        // Null property values print as NULL; others print in their string form.
                        if (propertyInfo.GetValue(currentException,null) == null)
                        {
                            txtBuffer.AppendFormat("{0}{1}: NULL",
                                Environment.NewLine,propertyInfo.Name);
                        }
                        else
                        {
                            txtBuffer.AppendFormat("{0}{1}: {2}",
                                Environment.NewLine, propertyInfo.Name,
                                propertyInfo.GetValue(currentException,null));
                        }
                    }
                }

                if (currentException.StackTrace != null)
                {
                        txtBuffer.AppendFormat("{0}{0}StackTrace Information{0}{1}",
                            Environment.NewLine,TEXT_SEPARATOR);
                        txtBuffer.AppendFormat("{0}{1}", Environment.NewLine,
                        currentException.StackTrace);
                }        
                currentException = currentException.InnerException;
                exceptionDepth++;
            } while (currentException != null);

            txtBuffer.AppendFormat("{0}{0}*************   END EXCEPTION TRACE ************{0}{0}",
                Environment.NewLine);

            return(txtBuffer.ToString());
        }
    }
}
