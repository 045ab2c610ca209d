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
