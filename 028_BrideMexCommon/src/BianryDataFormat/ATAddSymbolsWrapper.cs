using System.Collections.Generic;

namespace BrideMex.Common.BianryDataFormat
{
    /// <summary>
    /// An ATAddSymbols record together with the symbol ids that follow it in the stream.
    /// </summary>
    public class ATAddSymbolsWrapper
    {
        public ATAddSymbols Record { get; }

        public List<string> Symbols { get; }

        public ATAddSymbolsWrapper(ATAddSymbols record, List<string> symbols)
        {
            Record = record;
            Symbols = symbols;
        }
    }
}
