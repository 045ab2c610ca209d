namespace BrideMex.Common.Enums
{
    public enum FontSizeLevel
    {
        Normal = 0,
        Fontsize_Normal = Normal,
        Middle = Normal,
        Medium = Normal,
        Invaid = 1,
        Large = 2,
        Larger = 3,
        Largest = 4,
        Level0 = 5,
        Level10 = 6,
        Level11 = 7,
        Level12 = 8,
        Level3 = 9,
        Level4 = 10,
        Level5 = 11,
        Level6 = 12,
        Level7 = 13,
        Level8 = 14,
        Level9 = 15,
        Small = 16,
        VeryLarge = 17,
        VerySmall = 18
    }
}
