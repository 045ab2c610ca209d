/*
 * Holds the build target platform, taken from the TargetPlatform app setting or, when that lookup
 * yields null, the x86 constant.
 */
namespace BrideVo.Common.Process
{
    public class BuildConfiguration
    {
        public string TargetPlatform { get; set; }
                                         = GlobalConfig.Configuration.AppSettings("TargetPlatform")
                                                ?? AssemblyPlatform;

        public const string AssemblyPlatform = "x86";
    }

}
