/*
 * Compiles generated source files into DLLs for a work item by driving an external compiler
 * process, with sync and async entry points for preset scripts, user scripts and shared DLLs. Each
 * entry point works out an output path, lets the Toolset configure this process with the sources
 * and that path, runs it, and then passes the result to PostProcedure. On a nonzero exit code
 * PostProcedure saves an XML log of the run to the temp directory. On success it stamps version
 * data into the DLL when a version is configured, then deletes the source files unless verbose
 * mode is on.
 */
using BrideVo.Common.Log;
using BrideVo.Common.Script;
using BrideVo.Resources;
using BrideVo.Script;
using BrideVo.Util;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace BrideVo.Common.Process
{
    public class CompileProcess : ExternalProcess
    {
        public Toolset Toolset { get; set; }
        public Process.CompileResources ReferenceFiles { get; set; }
        public WorkItem CurrentWork { get; protected set; }
        public GlobalConfig CurrentConfig => CurrentWork.Owner;

        /// <summary>
        /// The Toolset is chosen once here from the language name, and every compile method
        /// configures this process through it.
        /// </summary>
        public CompileProcess(WorkItem workitem, string sLang)
        {
            this.Toolset = GlobalConfig.CompilerToolset.SelectToolset(sLang);
            CurrentWork = workitem;
        }

        /// <summary>
        /// The output name is plain concatenation of OutputDirectory and
        /// "{UserId}_{abbreviation}.dll" with no separator added, so OutputDirectory must already
        /// end with one; e.g. "out/" and user "u1" give "out/u1_&lt;abbr&gt;.dll".
        /// </summary>
        public ProcessResult CompilePreset(string sPresetName, ScriptType scriptType, CompileResources srcs)
        {
            string dll_path = this.CurrentWork.OutputDirectory + $"{CurrentWork.UserId}_{scriptType.ToAbbr()}.dll";

            // Setup receives this process, so it must run before Run to decide what gets launched;
            // PostProcedure later reads the same StartInfo for its log.
            Toolset.Setup(this, srcs.SourceFiles, dll_path);
            
            var r = this.Run();

            // A null used-functions list means nothing is written to the UsedFunctions field when
            // the DLL is stamped.
            PostProcedure(CurrentWork, this, r, srcs, dll_path, null);

            return r;
        }

        public async Task<ProcessResult> CompilePresetAsync(ScriptType scriptType, CompileResources srcs, CancellationToken token)
        {
            string dllPath = this.CurrentWork.OutputDirectory + $"{CurrentWork.UserId}_{scriptType.ToAbbr()}.dll";
            Toolset.Setup(this, srcs.SourceFiles, dllPath);
            
            var r = await this.RunAsync(token);
            // The result's resource URI prefixes the running assembly's directory and a backslash,
            // so dllPath is treated here as relative to that directory.
            r.resources = new[] { new Uri(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)+"\\"+dllPath)};

            PostProcedure(CurrentWork, this, r, srcs, dllPath, null);

            return r;
        }

        /// <summary>
        /// The output path comes from the script itself; the directory is created asynchronously,
        /// but the compiler then runs synchronously.
        /// </summary>
        public async Task<ProcessResult> CompileScript(ScriptDoc script, CompileResources srcs)
        {
            string dll_path = script.EvalOutputPath(CurrentWork);
            
            Toolset.Setup(this, srcs.SourceFiles, dll_path);
            // The token source cancels itself after ExecutionTimeout, which bounds only the
            // directory creation; it is disposed before the compiler starts.
            using (var tokenSource = new CancellationTokenSource(this.ExecutionTimeout))
            {
                await dll_path.CreateDirectoryAsync(tokenSource.Token);
            }
            
            var r = this.Run();

            // The script's non-preset used functions are passed on so they can be recorded in the
            // built DLL.
            PostProcedure(CurrentWork, this, r, srcs, dll_path, script.GetUsedFunctionsWithoutPreset());

            return r;
        }

        public async Task<ProcessResult> CompileAsync(ScriptDoc script, CompileResources srcs, CancellationToken token)
        {
            string dll_path = script.EvalOutputPath(CurrentWork);

            Toolset.Setup(this, srcs.SourceFiles, dll_path);
            using (var tokenSource = new CancellationTokenSource(this.ExecutionTimeout))
            {
                // Linking the caller's token to the timeout source lets either one cancel
                // directory creation; the registration is disposed once that await ends.
                using (var ctr = token.Register(() => tokenSource.Cancel()))
                    await dll_path.CreateDirectoryAsync(tokenSource.Token);
            }

            // Only the caller's token reaches the compiler run; the timeout source has already
            // been disposed.
            var r = await this.RunAsync(token);

            PostProcedure(CurrentWork, this, r, srcs, dll_path, script.GetUsedFunctionsWithoutPreset());

            return r;
        }
        
        /// <summary>
        /// The caller supplies the full output path, and PostProcedure gets a null target, so the
        /// shared DLL is never version-stamped, though its sources are still deleted on success.
        /// </summary>
        public ProcessResult CompileShareDll(string sOutputFile, CompileResources srcs)
        {
            Toolset.Setup(this, srcs.SourceFiles, sOutputFile);
                
            var r = this.Run();

            PostProcedure(CurrentWork, this, r, srcs, null, null);

            return r;
        }



        /// <summary>
        /// Failure and success are split by exit code alone: failure writes a log and keeps the
        /// sources, success may stamp the DLL and then deletes the sources.
        /// </summary>
        void PostProcedure(WorkItem workitem, ExternalProcess proc, ProcessResult r, Process.CompileResources srcs, string target_path, string used_functions)
        {
            // compile fail
            if (r.ExitCode != 0)
            {
                // For ToolsetMsvc140 the two streams are swapped first, so the log's
                // standard-output element holds what that compiler wrote to stderr and
                // standard-error holds its stdout.
                if (this.Toolset is ToolsetMsvc140)
                {
                    string tmp = r.StdErr;
                    r.StdErr = r.StdOut;
                    r.StdOut = tmp;
                }

                var log_file = new XDocument(
                    new XElement("summary",
                        new XAttribute("id", workitem.UniformResourceIdentifier),
                        new XAttribute("start-time", r.StartTime.ToString()),
                        new XAttribute("exit-time", r.ExitTime.ToString()),
                        new XAttribute("user-processor-time", r.UserProcessorTime.ToString()),
                        new XAttribute("total-processor-time", r.TotalProcessorTime.ToString()),
                        new XElement("path", proc.StartInfo.FileName),
                        new XElement("arguments", proc.StartInfo.Arguments),
                        new XElement("errorlevel", r.ExitCode),
                        new XElement("standard-output", r.StdOut),
                        new XElement("standard-error", r.StdErr)
                        ));

                // The log path is plain concatenation of workingDirectory, SystemDir, TempDir and
                // the work item's identifier plus ".log", so each part must carry its own
                // separators; Save overwrites an existing log with the same name.
                log_file.Save(GlobalConfig.workingDirectory +
                    GlobalConfig.SystemDir + GlobalConfig.TempDir + workitem.UniformResourceIdentifier + ".log");
            }
            else
            {
                // Stamping needs both a target path and a configured DllFileVersion; shared-DLL
                // builds pass no path and skip it.
                if (target_path != null
                    && !string.IsNullOrEmpty(GlobalConfig.DllFileVersion))
                {
                    try
                    {
                        // modify file properties
                        VS_FIXEDFILEINFO fixedFileInfo = new VS_FIXEDFILEINFO()
                        {
                            FileVersion = GlobalConfig.DllFileVersion
                                                .Split('.')
                                                .Select(s => ushort.Parse(s))
                        };

                        // put info into string table
                        fixedFileInfo.FileDescription = r.ExitTime.Ticks.ToString();
                        fixedFileInfo.UsedFunctions = used_functions;

                        // FileDescription carries the exit time as a tick count and UsedFunctions
                        // the comma list passed in; both are written along with the version.
                        fixedFileInfo.UpdateTo(target_path);

                    }
                    catch (Exception e)
                    {
                        GlobalConfig.Logger.LogException(e);
                    }
                }

                // Verbose mode returns before cleanup so the generated sources stay on disk for
                // inspection.
                if (GlobalConfig.Verbose)
                    return;

                // Cleanup
                foreach (string s in srcs)
                {
                    // Each deletion is wrapped on its own, so a file that cannot be deleted is
                    // logged and the remaining files are still removed.
                    try
                    {
                        File.Delete(s);
                    }
                    catch (Exception e)
                    {
                        GlobalConfig.Logger.LogException(e);
                    }
                }
            }
        }
    }


}
