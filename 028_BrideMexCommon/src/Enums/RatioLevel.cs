namespace BrideMex.Common.Enums
{
    public enum RatioLevel
    {
        Default = 0,
        Invaid = 1,
        Level1 = 2,
        Level10 = 3,
        Level2 = 4,
        Level3 = 5,
        Level4 = 6,
        Level5 = 7,
        Level6 = 8,
        Level7 = 9,
        Level8 = 10,
        Level9 = 11,
        Seven = 12,
        Three = 13
    }
}
