/*
 * Holds the settings Logger applies in LoadUserConfiguration. The defaults are Debug as minimum
 * level (the first enum value), files under .\\Log, 14 retained days and no encryption.
 */
namespace BrideMex.Utilities.Logger
{
    // NOTE: 這邊是使用者使用Logger.Initialize傳入的參數
    public class LoggerConfiguration
    {
        public enum LogLvl
        {
            Debug,
            Info,
            Warn,
            Error,
            Fatal
        }
        public LogLvl MinimumLevel { get; set; }
        public string FileRootPath { get; set; } = ".\\Log";
        public int RetainedDays { get; set; } = 14;
        public bool Encrypted { get; set; }
    }
}
