namespace BrideMex.Common.Enums
{
    /// <summary>
    /// M1 refers to MSNMessage, declared after it, so M1 is 2, while M2 is Mobile, 1.
    /// </summary>
    public enum PushTarget
    {
        None = 0,
        Mobile = 1,
        PhoneMessage = Mobile,
        M1 = MSNMessage,
        MSNMessage = 2,
        M2 = Mobile,
        All = 3,
        Both = All,
        PhoneMSNMessage = All,
        SMS = 4,
        WeChat = 5,
        XQAlertContent = 6
    }
}
