/*
 * Sets up ExternalProcess to run XSScriptRun.exe, with the bundled MinGW bin folder placed in
 * front of the inherited path.
 */
namespace BrideVo.Common.Process
{
    public class XSScriptRunProcess : ExternalProcess
    {
        public XSScriptRunProcess()
        {
            StartInfo = new System.Diagnostics.ProcessStartInfo();
            StartInfo.FileName = "XSScriptRun.exe";
            StartInfo.EnvironmentVariables["path"] = GlobalConfig.workingDirectory + GlobalConfig.SystemDir + "Build\\MinGW\\bin;" + StartInfo.EnvironmentVariables["path"];
        }
    }
}
