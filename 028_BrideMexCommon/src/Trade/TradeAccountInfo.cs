using System;
using System.Collections.Generic;

namespace BrideMex.Common.Trade
{
    public class TradeAccountInfo
    {
    }
}
