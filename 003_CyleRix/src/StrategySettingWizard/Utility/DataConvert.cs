/*
 * Two IDataConvert implementations: a dictionary lookup with a reverse map built once, and a pair
 * of delegates.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CyleRix.StrategySettingWizard.Utility
{
    public class DataConvert
    {
        private class InternalDataConvert<TFrom, TTo> : IDataConvert<TFrom, TTo>
        {
            private Dictionary<TFrom, TTo> _forward;
            private Dictionary<TTo, TFrom> _reverse;

            public InternalDataConvert(Dictionary<TFrom, TTo> foward)
            {
                _forward = foward;
                // ToDictionary throws on duplicate values, so the forward map must be one-to-one.
                // The reverse map is a snapshot taken now, while _forward keeps the caller's
                // dictionary reference.
                _reverse = _forward.ToDictionary(p => p.Value, p => p.Key);
            }

            public TTo Convert(TFrom from)
            {
                TTo result = default(TTo);
                // A missing key returns default(TTo) instead of throwing.
                if (_forward.TryGetValue(from, out result))
                {
                    return result;
                }
                return default(TTo);
            }

            public TFrom ConvertBack(TTo to)
            {
                TFrom result = default(TFrom);
                if (_reverse.TryGetValue(to, out result))
                {
                    return result;
                }
                return default(TFrom);
            }
        }

        public static IDataConvert<TFrom, TTo> Create<TFrom, TTo>(Dictionary<TFrom, TTo> foward)
        {
            return new InternalDataConvert<TFrom, TTo>(foward);
        }
    }

    public class DataConvert<TFrom, TTo> : IDataConvert<TFrom, TTo>
    {
        Func<TFrom, TTo> _forward = null;
        Func<TTo, TFrom> _reverse = null;

        /// <summary>
        /// Both delegates are stored as given and called directly by Convert and ConvertBack.
        /// </summary>
        public DataConvert(Func<TFrom, TTo> forward, Func<TTo, TFrom> reverse)
        {
            _forward = forward;
            _reverse = reverse;
        }

        public TTo Convert(TFrom from)
        {
            return _forward(from);
        }

        public TFrom ConvertBack(TTo to)
        {
            return _reverse(to);
        }
    }
}
