/*
 * Supplies the Visual C++ 14.0 settings that BuildArguments reads: the vcvarsall.bat path, the
 * platform, the compiler and linker names, the precompiled header name and the flags. Lang,
 * LibraryPath and Predefine throw NotSupportedException, and the MSVC command line is built
 * without them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace BrideVo.Common.Process
{
    class ToolsetMsvc140 : Toolset
    {
        public override string ExecutablePath { get; } = @"C:\Program Files (x86)\Microsoft Visual Studio 14.0\VC\vcvarsall.bat";

        /// <summary>
        /// This is null unless it is set, in which case Setup adds no variables.
        /// </summary>
        public override IDictionary<string,string> EnvironmentVariables { get; set; }

        public override string Lang => throw new NotSupportedException();

        public override string LibraryPath => throw new NotSupportedException();

        public override string Options => Platform ?? "";

        public override string OutputSwitch { get; }

        /// <summary>
        /// Maps TargetPlatform to the vcvarsall.bat argument, so x64 gives x86_amd64. Any other
        /// value makes Platform throw KeyNotFoundException.
        /// </summary>
        protected IDictionary<string, string> PlatformTable = new Dictionary<string, string>()
        {
                { "x86","x86" },
                { "x64","x86_amd64" },
        };

        public string Platform
        {
            get
            {
                return PlatformTable[Configuration.TargetPlatform];
            }
        }

        /// <summary>
        /// Passed to /MACHINE without mapping, so x64 gives /MACHINE:x64.
        /// </summary>
        public string Machine
        {
            get
            {
                return Configuration.TargetPlatform;
            }
        }

        public override string Predefine => throw new NotSupportedException();
        public override string IncludePath { get; } = GlobalConfig.workingDirectory + GlobalConfig.SystemDir + GlobalConfig.TempDir;

        public string Compiler { get; } = "cl";
        public string PrecompiledHeaderName { get; } = "libXSScriptLib_v140";
        public string ObjectDir { get; } = GlobalConfig.TempDir;

        public string Linker { get; } = "link";

        /// <summary>
        /// The two flag groups are joined with one space. /c compiles only, and linking is done by
        /// the separate link step.
        /// </summary>
        public string Optimize { get; } = string.Join(" ",
            "/c /Zi /W0 /WX- /GL /Gy /sdl /D _WINDOWS /D NDEBUG /D _USRDLL /D TESTPCH_EXPORTS /D _WINDLL /D _MBCS /DWIN64 /D _AFXDLL /D _CRT_SECURE_NO_WARNINGS /wd4996"
            ,"/Gm- /EHsc /RTC1 /MD /GS /fp:precise /Zc:forScope /Gd /TP /errorReport:prompt");
    }
}
