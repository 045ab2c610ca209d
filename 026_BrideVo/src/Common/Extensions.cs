using System;
using System.Collections.Generic;
using System.Configuration;

namespace BrideVo.Common
{
    public static class Extensions
    {
        /// <summary>
        /// Returns null when the config is null or the key is missing, and does not throw.
        /// </summary>
        public static string AppSettings(this Configuration config, string key)
        {
            return config?.AppSettings.Settings[key]?.Value;
        }

        /// <summary>
        /// The exception an AggregateException wraps when it wraps just one (nested ones
        /// flattened); any other exception as it is.
        /// </summary>
        public static Exception Normalize(this Exception ex)
        {
            if (ex is AggregateException ae)
            {
                ae = ae.Flatten();
                return ae.InnerExceptions.Count == 1 ? ae.InnerException : ae;
            }
            return ex;
        }

        /// <summary>string.Format with this string as the format.</summary>
        public static string FormatTo(this string format, params object[] args)
        {
            return string.Format(format, args);
        }

        /// <summary>
        /// Flattens nested AggregateExceptions depth first, so only non-aggregate exceptions come
        /// out.
        /// </summary>
        public static IEnumerable<Exception> UnwrapAggregateException(Exception ex)
        {
            if (ex is AggregateException ae)
            {
                foreach (var inner in ae.InnerExceptions)
                    foreach (var e in UnwrapAggregateException(inner))
                        yield return e;
            }
            else
                yield return ex;
        }
    }
}
