namespace ZentaVio
{
    /// <summary>
    /// Order and day-trade kinds of the OMS agents' stock positions (read by 025_JalsaZo).
    /// </summary>
    public partial class DJConstant
    {
        public enum ALNOLIXOrderType
        {
            Real = 0,
            DayTradeMinus = 16,
        }

        public enum ALNOLIXDayTradeType
        {
            Real = 1,
            DayTrade = 2,
        }
    }
}
