/*
 * Turns a toolset choice into a configured ExternalProcess. SelectToolset maps the configured
 * toolset value to a Toolset object. Setup then fills the process's ProcessStartInfo, environment
 * and command line from that object, using BuildArguments for the argument string. Setup must run
 * before ExternalProcess.Run or RunAsync, because both read StartInfo.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO;

namespace BrideVo.Common.Process
{
    internal static class ToolsetExtensions
    {
        public static Toolset SelectToolset(this GlobalConfig.Toolset toolset,string lang)
        {
            switch(toolset)
            {
                case GlobalConfig.Toolset.Gcc:
                    // Only the GCC toolset receives lang; reading Lang on ToolsetMsvc140 throws.
                    return new ToolsetGcc() {Lang = lang };

                case GlobalConfig.Toolset.Msvc140:
                    return new ToolsetMsvc140();
                default:
                    // Any other value throws ArgumentException.
                    throw new ArgumentException($"不支援的編譯平台工具組 '{toolset}'。");
            }
        }

        public static void Setup(this Toolset toolset, ExternalProcess proc, IEnumerable<string> in_files, string output_file)
        {
            // Output and error are redirected because ExternalProcess reads both. The process runs
            // in StartingDirectory, so relative paths resolve from there.
            proc.StartInfo = new ProcessStartInfo()
            {
                FileName=toolset.ExecutablePath,
                WorkingDirectory=GlobalConfig.StartingDirectory,
                CreateNoWindow = true,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                RedirectStandardInput = true
            };

            if ( toolset.EnvironmentVariables!=null )
            {
                foreach( var kvp in toolset.EnvironmentVariables )
                {
                    // Each entry replaces any inherited variable of the same name, such as PATH
                    // for GCC.
                    proc.StartInfo.EnvironmentVariables[kvp.Key]= kvp.Value;
                }
            }

            proc.StartInfo.Arguments = BuildArguments(toolset,in_files,output_file);
            // Mono splits Arguments as a shell does, a backslash escaping the next character: on
            // Unix the backslashes of the program's paths are doubled so the compiler gets the
            // same names the program wrote.
            if (Path.DirectorySeparatorChar == '/')
                proc.StartInfo.Arguments = proc.StartInfo.Arguments.Replace("\\", "\\\\");
        }

        private static string BuildArguments(this Toolset toolset, IEnumerable<string> in_files, string output_file)
        {
            if(toolset is ToolsetMsvc140)
            {
                // Strips the extension: C:\t\a.dll gives C:\t\a, which then names the .dll, .pdb
                // and import .lib below. A name without a dot makes Substring throw
                // ArgumentOutOfRangeException.
                var _dllName = output_file.Substring(0,output_file.LastIndexOf('.'));
                var settor = (toolset as ToolsetMsvc140);
                var platform = settor.Platform ?? "";
                var compiler = $"{settor.Compiler} {settor.Optimize} /I\"{toolset.IncludePath}\" /Yu\"{GlobalConfig.XSFolder}{GlobalConfig.IncDir}{settor.PrecompiledHeaderName}.pch\" /Fd{ settor.PrecompiledHeaderName}.pdb /FI\"{GlobalConfig.XSFolder}{GlobalConfig.IncDir}{settor.PrecompiledHeaderName}.pch\" /Fo{settor.ObjectDir}\\ "
                    + string.Join(" ",in_files.Select(f => $"\"{f}\""));
                // In the link list, each input's extension is replaced with .obj, so src\a.cpp
                // becomes "src\a.obj".
                var linker = settor.Linker + $" /OUT:\"{ _dllName}.dll\" /INCREMENTAL \"{ GlobalConfig.XSFolder}{GlobalConfig.LibDir}{settor.PrecompiledHeaderName}.lib\" /MANIFEST:NO /DEBUG /PDB:\"{ _dllName}.pdb\" /SUBSYSTEM:WINDOWS /MACHINE:{settor.Machine} /TLBID:1 /DYNAMICBASE /NXCOMPAT /IMPLIB:\"{ _dllName}.lib\" /DLL "
                    + string.Join(" ", in_files.Select(f => $"\"{f.Substring(0,f.LastIndexOf('.')) }.obj\""));
                // The batch file receives the platform name first, followed by the compile and
                // link commands joined by &&.
                return platform + " && " + compiler + " && " + linker;
            }

            // The library options come after the inputs, because the GNU linker resolves a library
            // only against files named before it.
            if(toolset is ToolsetGcc)
            {
                // Parts are joined by single spaces; the paths are quoted, so a path containing
                // spaces stays one argument.
                return toolset.Options + " " + toolset.Predefine + " " + toolset.IncludePath + " "
                    + string.Join(" ",in_files.Select(f => $"\"{f}\""))  + " " + toolset.LibraryPath + " " + toolset.OutputSwitch + " \"" + output_file + "\"";
            }


            // Any other Toolset subclass is rejected.
            throw new ArgumentException( $"不支援的平台工具組 '{toolset}'。");
        }
    }
}
