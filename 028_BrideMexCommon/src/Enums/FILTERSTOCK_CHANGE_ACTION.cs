namespace BrideMex.Common.Enums
{
    /// <summary>
    /// Values are explicit; the default is CHANGE_DETAIL, 0, and UPDATE is 2.
    /// </summary>
    public enum FILTERSTOCK_CHANGE_ACTION
    {
        CHANGE_DETAIL = 0,
        CHANGE_TABLENAME = 1,
        UPDATE = 2
    }
}
