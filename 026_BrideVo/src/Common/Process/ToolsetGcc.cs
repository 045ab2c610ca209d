using System;
using System.Collections.Generic;

namespace BrideVo.Common.Process
{
    class ToolsetGcc : Toolset
    {
        /// <summary>
        /// The path is resolved once per instance from GlobalConfig at construction; the setting
        /// GccPath names another compiler (where the shipped toolchain is not installed).
        /// </summary>
        public override string ExecutablePath { get; } = GlobalConfig.Configuration.AppSettings("GccPath") ?? (GlobalConfig.workingDirectory) + GlobalConfig.SystemDir + "Build\\MinGW\\bin\\g++.exe";

        /// <summary>
        /// The MinGW bin directory is prepended to PATH so that g++ can find its helper programs
        /// and DLLs.
        /// </summary>
        public override IDictionary<string, string> EnvironmentVariables { get; set; } = new Dictionary<string, string>() { { "PATH", (GlobalConfig.workingDirectory) + GlobalConfig.SystemDir + "Build\\MinGW\\bin;" + Environment.GetEnvironmentVariable("PATH") } };

        protected IDictionary<string, string> PlatformTable = new Dictionary<string, string>()
        {
                { "x86","-m32" },
                { "x64","-m64" },
        };

        public override string Options
        {
            get
            {
                // The execution charset comes from Lang, so Lang must be set before Options is
                // read.
                return "-pipe -nostdinc -s " + this.Platform + " " + this.Optimize + " -fexec-charset=" + CultureSpecialization.GetCharSet(this.Lang);
            }
        }
        public override string Predefine { get; } = "-DVALSATRO_EXPORTS -DNDEBUG";
        // The folders are quoted without their trailing backslash, which would escape the closing quote.
        public override string IncludePath { get; } = "-I\"" + (GlobalConfig.workingDirectory + GlobalConfig.SystemDir + GlobalConfig.IncDir).TrimEnd('\\') + "\" -include ScriptXS";
        public override string LibraryPath { get; } = "-L\"" + (GlobalConfig.workingDirectory + GlobalConfig.SystemDir + GlobalConfig.LibDir).TrimEnd('\\') + "\" -lXSScriptLib";

        public override string OutputSwitch { get; } = "-shared -o";

        public string Platform
        {
            get
            {
                // Only "x86" and "x64" are keys. Any other TargetPlatform throws
                // KeyNotFoundException.
                return PlatformTable[Configuration.TargetPlatform];
            }
        }

        public string Optimize { get; } = "-O2 -w";
    }
}
