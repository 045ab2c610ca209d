// Stand-in for the native host program's quote service (IXQStockkeyWrapper): last prices kept in
// memory, set by the caller; subscribed symbols get PriceChange when their price moves.
using System.Collections.Generic;
using System.Globalization;
using BrideMex.Interface;

namespace XQHost
{
    public class XQStockkeyWrapper : IXQStockkeyWrapper
    {
        /// <summary>Field ids the program reads: 6 the reference price, 48 the last price.</summary>
        public const int FieldReference = 6;
        public const int FieldLast = 48;

        private readonly Dictionary<string, Dictionary<int, double>> _quotes = new Dictionary<string, Dictionary<int, double>>();
        private readonly HashSet<string> _subscribed = new HashSet<string>();

        public event PriceChangeEvent PriceChange;

        public int ConnectErrors { get; private set; }

        public void SetQuote(string symbol, double last, double reference)
        {
            _quotes[symbol] = new Dictionary<int, double> { { FieldLast, last }, { FieldReference, reference } };
            if (_subscribed.Contains(symbol))
            {
                PriceChange?.Invoke(last, symbol);
            }
        }

        public void Subscribe(string symbolID) => _subscribed.Add(symbolID);

        public bool IsSubscribed(string symbolID) => _subscribed.Contains(symbolID);

        public bool GetFieldString(string symbolID, int fieldID, out string value)
        {
            value = string.Empty;
            if (symbolID == null || !_quotes.TryGetValue(symbolID, out var fields) || !fields.TryGetValue(fieldID, out var v))
            {
                return false;
            }
            value = v.ToString(CultureInfo.InvariantCulture);
            return true;
        }

        public void OnDAQEngineConnectError() => ConnectErrors++;
    }
}
