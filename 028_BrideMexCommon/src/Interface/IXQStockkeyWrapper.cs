namespace BrideMex.Interface
{
    public delegate void PriceChangeEvent(double price, string symbol);

    /// <summary>
    /// The host's quote service: subscribe to a symbol, read a quote field, get price changes.
    /// </summary>
    public interface IXQStockkeyWrapper
    {
        event PriceChangeEvent PriceChange;

        void Subscribe(string symbolID);

        bool GetFieldString(string symbolID, int fieldID, out string value);

        void OnDAQEngineConnectError();
    }
}
