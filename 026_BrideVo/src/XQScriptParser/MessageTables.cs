using System.Globalization;
using System.Resources;

namespace BrideVo
{
    // The message tables besides ErrorMsgTableEn (Resources/Messages/*.resx): ELException and
    // ELWarning read them through ResourceManager and Culture.
    public class ErrorMsgTableCh
    {
        private static ResourceManager s_resourceManager;
        /// <summary>
        /// The check-then-assign is not locked, so concurrent first calls may each build a
        /// ResourceManager; the last one stored is kept. The base name must match the embedded
        /// resource name, or lookups fail at run time.
        /// </summary>
        public static ResourceManager ResourceManager => s_resourceManager ?? (s_resourceManager = new ResourceManager("BrideVo.ErrorMsgTableCh", typeof(ErrorMsgTableCh).Assembly));
        /// <summary>
        /// When this is left null, lookups that pass it use the thread's current UI culture.
        /// </summary>
        public static CultureInfo Culture { get; set; }
    }

    /// <summary>
    /// The remaining tables follow the same pattern; only the resource base name differs.
    /// </summary>
    public class ErrorMsgTableCn
    {
        private static ResourceManager s_resourceManager;
        public static ResourceManager ResourceManager => s_resourceManager ?? (s_resourceManager = new ResourceManager("BrideVo.ErrorMsgTableCn", typeof(ErrorMsgTableCn).Assembly));
        public static CultureInfo Culture { get; set; }
    }

    public class WarningMsgTableEn
    {
        private static ResourceManager s_resourceManager;
        public static ResourceManager ResourceManager => s_resourceManager ?? (s_resourceManager = new ResourceManager("BrideVo.WarningMsgTableEn", typeof(WarningMsgTableEn).Assembly));
        public static CultureInfo Culture { get; set; }
    }

    public class WarningMsgTableCh
    {
        private static ResourceManager s_resourceManager;
        public static ResourceManager ResourceManager => s_resourceManager ?? (s_resourceManager = new ResourceManager("BrideVo.WarningMsgTableCh", typeof(WarningMsgTableCh).Assembly));
        public static CultureInfo Culture { get; set; }
    }

    public class WarningMsgTableCn
    {
        private static ResourceManager s_resourceManager;
        public static ResourceManager ResourceManager => s_resourceManager ?? (s_resourceManager = new ResourceManager("BrideVo.WarningMsgTableCn", typeof(WarningMsgTableCn).Assembly));
        public static CultureInfo Culture { get; set; }
    }
}
