/*
 * Each method forwards to a single static call on the base logger. The methods differ only in how
 * the message reaches that call: formatted here, passed as a template with its values, or prefixed
 * with an exception's text.
 */
using System;

namespace BrideVo.Common.Log
{
    /// <summary>
    /// Thin adapter that forwards calls to the static methods of BrideVo.Log.Logger. All instances
    /// share the same state.
    /// </summary>
    public class XSLogger : BrideVo.Log.Logger
    {
        public XSLogger() : base()
        {
        }

        public void SetLogEncyrpt(Boolean _NeedEncyrpt)
        {
            BrideVo.Log.Logger.SetLogEncrypt(_NeedEncyrpt);
        }

        public void SetConfig(String strConfigData)
        {
            BrideVo.Log.Logger.SetConfig(strConfigData);
        }

        /// <summary>
        /// Formats the message here with string.Format and then passes an empty value array. A
        /// strFormat that does not match its arguments throws FormatException before anything is
        /// logged.
        /// </summary>
        public void LogInfo(string strFormat, params Object[] arg)
        {
            BrideVo.Log.Logger.LogInfo(string.Format(strFormat, arg), Array.Empty<object>());
        }

        public void Information(string messageTemplate)
        {
            BrideVo.Log.Logger.LogInfo(messageTemplate, Array.Empty<object>());
        }

        public void Information(string messageTemplate, params object[] propertyValues)
        {
            BrideVo.Log.Logger.LogInfo(messageTemplate, propertyValues);
        }

        /// <summary>
        /// LogError and Error(string, ...) make the same call.
        /// </summary>
        public void LogError(string messageTemplate, params object[] propertyValues)
        {
            BrideVo.Log.Logger.LogError(messageTemplate, propertyValues);
        }

        public void Error(string messageTemplate, params object[] propertyValues)
        {
            BrideVo.Log.Logger.LogError(messageTemplate, propertyValues);
        }

        /// <summary>
        /// Prepends the exception's ToString text and a space to the template, for example
        /// "System.Exception: x copy failed". The propertyValues are still passed to the logger as
        /// they are.
        /// </summary>
        public void Error(Exception ex, string messageTemplate, params object[] propertyValues)
        {
            BrideVo.Log.Logger.LogError(string.Format("{0} {1}", ex, messageTemplate), propertyValues);
        }

        public void LogException(Exception ex)
        {
            BrideVo.Log.Logger.LogException(ex);
        }

        public void LogException(Exception ex, System.Collections.Specialized.NameValueCollection Properties)
        {
            BrideVo.Log.Logger.LogException(ex, Properties);
        }
    }
}
