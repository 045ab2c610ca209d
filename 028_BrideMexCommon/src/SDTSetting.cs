namespace BrideMex.Common
{
    /// <summary>
    /// Strategy data table output setting.
    /// </summary>
    [System.Serializable]
    public class SDTSetting
    {
        public bool Enable { get; set; }

        public bool AutoSave { get; set; }

        public string FilePath { get; set; }
    }
}
