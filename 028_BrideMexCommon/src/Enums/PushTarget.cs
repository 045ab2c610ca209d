namespace BrideMex.Common.Enums
{
    public enum PushTarget
    {
        None = 0,
        Mobile = 1,
        PhoneMessage = Mobile,
        M1 = Mobile,
        MSNMessage = 2,
        M2 = MSNMessage,
        All = 3,
        Both = All,
        PhoneMSNMessage = All,
        SMS = 4,
        WeChat = 5,
        XQAlertContent = 6
    }
}
