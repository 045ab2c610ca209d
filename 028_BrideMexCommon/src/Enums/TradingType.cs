namespace BrideMex.Common.Enums
{
    public enum TradingType
    {
        /// <summary>
        /// Cash, Spot and Stock are one value. This type is passed to the holding-position queries.
        /// </summary>
        Cash = 0,
        CASH = Cash,
        Spot = Cash,
        SPOT = Cash,
        Stock = Cash,
        Margin = 1,
        MARGIN = Margin,
        Future = 2,
        FUTURE = Future,
        Derivative = Future,
        Loan = 3,
        Simulation = 4
    }
}
