namespace BrideMex.Common.Enums
{
    /// <summary>
    /// Values 1 and 2 have no name. Size words map onto levels: for example, Normal, Middle and
    /// Medium are all Level5. The default is Level0, also named Invaid.
    /// </summary>
    public enum FontSizeLevel
    {
        Level0 = 0,
        Invaid = Level0,
        Level3 = 3,
        Level4 = 4,
        Level5 = 5,
        Level6 = 6,
        Level7 = 7,
        Level8 = 8,
        Level9 = 9,
        Level10 = 10,
        Level11 = 11,
        Level12 = 12,
        VerySmall = Level3,
        Small = Level4,
        Normal = Level5,
        Fontsize_Normal = Normal,
        Middle = Normal,
        Medium = Normal,
        Large = Level6,
        Larger = Level6,
        Largest = Level7,
        VeryLarge = Level7
    }
}
