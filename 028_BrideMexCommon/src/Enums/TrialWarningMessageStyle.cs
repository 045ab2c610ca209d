namespace BrideMex.Common.Enums
{
    public enum TrialWarningMessageStyle
    {
        /// <summary>
        /// Sent with TrialWarningEvent. The upper-case names share the first two values.
        /// </summary>
        ExecCountLimit = 0,
        EXECCOUNT = ExecCountLimit,
        FilterLimit = 1,
        FILTERLIMIT = FilterLimit,
        Exceed = 2,
        ExecFirstFive = 3,
        Limited = 4,
        OpenFilter = 5
    }
}
