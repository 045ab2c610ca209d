/*
 * Runs a warm-up compile when a worker starts. Three embedded C++ resources are copied to uniquely
 * named files in the temp directory. A work stage is then taken from the config, and a
 * CompileProcess builds those files into a shared DLL. Failures are logged, not rethrown. The
 * copied sources are deleted afterwards whether or not the build succeeded.
 */
using BrideVo;
using BrideVo.Common;
using BrideVo.Common.Process;
using BrideVo.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace XSLynxCompile
{
    public partial class ScriptCompiler
    {
        /// <summary>
        /// CompileWorkerプロセスの立ち上げ時に呼ばれる。ValsaTroの利用者は事前コンパイルを意識しないでよい。
        /// </summary>
        public static async Task PreCompileAsync(GlobalConfig config)
        {
			var sw = new System.Diagnostics.Stopwatch();
			sw.Start();
			var asm = System.Reflection.Assembly.GetExecutingAssembly();
			// The "N" format gives 32 hex digits with no hyphens, so concurrent calls never share
			// file names.
			var uuid = Guid.NewGuid().ToString("N");
            var workingDir = (GlobalConfig.AbsolutePathMode ? GlobalConfig.workingDirectory : "") + GlobalConfig.SystemDir + GlobalConfig.TempDir;
			var api_src_path = workingDir + uuid + "_api.cpp";
			var src_path = workingDir + uuid + ".cpp";
			var header_file = uuid + ".h";
			var header_path = workingDir + header_file;
			var dll_path = workingDir + uuid + ".dll";
			await workingDir.CreateDirectoryAsync();
			var files = new Dictionary<string,string>()
			{
				{"XSLynxCompile.InitGCC.ValsaTroAPI.cpp", api_src_path},
				{"XSLynxCompile.InitGCC.script.cpp", src_path},
				{"XSLynxCompile.InitGCC.script.h", header_path},
			};
			// The 30-second token only bounds the resource copies and the start of the deletions;
			// the compile call does not receive it.
			using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(30)))
			{
				try
				{
					await Task.WhenAll(files.Select(async k =>
					 {
						 using (var reader = asm.GetManifestResourceStream(k.Key))
						 {
							 using (var writer = File.Create(k.Value, 4096, FileOptions.Asynchronous))
							 {
								 await reader.CopyToAsync(writer, 4096, cts.Token);
							 }
						 }
					 }));
					var item = config.CreateWorkStage();
					try
					{
						CompileProcess process = new CompileProcess(item, "UTF-8");
						var output = dll_path;
						//プロセスの引数に必要なファイルを列挙します。
						var rc = new CompileResources();
						rc.Add(api_src_path);
						rc.Add(header_path);
						rc.Add(src_path);
						rc.Add(dll_path);
						var res = process.CompileShareDll(output, rc);
						// A non-zero exit code becomes an exception carrying the output and
						// elapsed time, so it reaches the error log below.
						if (res.ExitCode != 0)
						{
							throw new ApplicationException($"{new { res.ExitCode, res.StdOut, res.StdErr, res.Elapsed }}");
						}
                    }
					finally
					{
                        // The stage is completed even if the compile throws.
                        config.CompleteWorkStage();
					}

					GlobalConfig.Logger.Information($"{sw.Elapsed.TotalMilliseconds,10}ms {nameof(PreCompileAsync)}");
				}
				catch (Exception ex)
				{
					if (ex is AggregateException)
					{
						ex = (ex as AggregateException).Normalize();
					}
					GlobalConfig.Logger.Error(ex, "{0}", config);
				}
				finally
				{
					try
					{
						// Only the three copied files are deleted; the built DLL at dll_path
						// stays. A timed-out token cancels these deletions, and that is logged
						// too.
						await Task.WhenAll(files.Select(k =>
						Task.Run(() => File.Delete(k.Value), cts.Token) //クリーンアップタスクを行う。
						));
					}
					catch (Exception ex)
					{
						GlobalConfig.Logger.Error(ex, "{0}", config);
					}
				}
			}
		}
    }
}
