/*
 * Builds one preset library for a script type: it gathers the scripts, orders them by dependency,
 * translates each one and runs an external compiler that writes a single DLL. The scripts come
 * either from the files in request.Folder, which replace the stored table, folders and records, or
 * from the scripts already in SQLite storage. For function presets, configuration scripts are
 * turned into value functions and linked in both directions to their stored prototypes. Each stage
 * writes its own status into the response before rethrowing; the outer catch fills in a status
 * only when none was set. The finally block always saves the scripts' compile state back to
 * storage.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

using System.Dynamic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BrideVo.Script;
using BrideVo.Compile;
using BrideVo.Common;
using BrideVo.Common.Script;
using BrideVo.Common.Process;

using BrideVo.Data;
using BrideVo.Util;

using BrideVo;
using BrideVo.Xml;

/// <summary>
/// 1. 參照: System.Runtime.dll
/// </summary>
namespace XSLynxCompile
{
    using XQScriptStore;
    using CalteTor;
    using XQScriptTranslator;

    /// <summary>
    /// 預設腳本編譯器。
    /// </summary>
    public partial class ScriptCompiler
    {
        /// <summary>
        /// Kind of the preset folder's configuration scripts: read from the folder's files (never
        /// stored), a function build turns them into value functions.
        /// </summary>
        private const ScriptType CONFIGURATION = (ScriptType)9;

        /// <summary>
        /// 初始化。
        /// </summary>
        #region Initial
        private static object m_mtx = new object();
        private static bool IsInited = false;

        /// <summary>
        /// 製作預設庫。
        /// </summary>
        #region Compile Preset Library
        /// <remarks>
        /// 參考: https://stackoverflow.com/questions/33917627/how-to-force-deleting-a-file-being-used-by-another-process
        /// </remarks>
        public async Task<CompileResponse> CompilePresetAsync(CompilerPresetRequest request)
        {
            // total_sw times the whole call for the final summary log, while sw is restarted after
            // each stage so that each stage's log line shows only that stage's time.
            var total_sw = new Stopwatch();
            total_sw.Start();
            var sw = new Stopwatch();
            sw.Start();
            // start_at and the 30-minute timeout together give the time budget; the external
            // compile later gets only whatever part of it is left.
            var timeout = new TimeSpan(0, 30, 0); // 30 minutes
            var start_at = DateTime.UtcNow;
            var stage = request.WorkStage;
            // Changes the request's own stage object, so each script type gets its own temp
            // subfolder named by its abbreviation.
            stage.TempDirectory += $"{request.Type.ToAbbr()}\\";
            var storage = new StorageSqlite();
            storage.WorkingDirectory = GlobalConfig.SystemDir;
            var tracker = new FunctionTracker(Config);
            tracker.Storage = storage;
            IEnumerable<ScriptDoc> targets = null;
            IEnumerable<ScriptDoc> db_script = null;

            // evalProgress returns currentStep/totalStep and then increments. The first report
            // gives 0/9 and the tenth gives 9/9 = 1.0, which is reached only on the folder path.
            // The report call is skipped when reporter is null, so the counter advances only when
            // a reporter exists.
            var totalStep = 9;
            int currentStep = 0;
            var evalProgress = new Func<float>(() => (float)currentStep++ / totalStep);


            // Status starts as OK, and each stage sets its own error status before it rethrows.
            // The outer catch uses that to tell an error a stage already recorded from one it did
            // not.
            var response = new CompileResponse()
            {
                Status = CompileStatus.OK,
                Message = string.Empty,
            };
            // The token cancels after the timeout and is passed to the file operations, the
            // dependency ordering and the external compile.
            using (CancellationTokenSource cts = new CancellationTokenSource(timeout))
            {
                request.reporter?.Report((evalProgress(), $"編譯最大時限 {timeout}"));
                try
                {
                    // Delete orphan target if exists.
                    string target_path = stage.OutputDirectory + stage.UserId + "_" + request.Type.ToAbbr() + ".dll";
                    // Example: OutputDirectory "C:\out\", UserId "42" and abbreviation "X" give
                    // "C:\out\42_X.dll". This is the same file that is hashed after a successful
                    // compile.
                    await target_path.DeleteFileAsync(cts.Token);
                    request.reporter?.Report((evalProgress(), $"刪除 {target_path}"));

                    // Ensure output directory exists.
                    await target_path.CreateDirectoryAsync(cts.Token);

                    // Any value other than the empty string rebuilds everything from files. The
                    // empty string reuses the stored scripts of this type.
                    if (request.Folder != string.Empty)
                    {
                        /// <summary>
                        /// 1. 清理資料表及腳本資料夾。
                        /// </summary>
                        #region Delete script table and folders.
                        dynamic query = new ExpandoObject();
                        // The expando query gathers members as it goes: Preset now, then Type,
                        // then Table. Each storage call below sees whatever members exist at that
                        // moment.
                        query.Preset = Config.UserID;
                        var dicNametoID = new Dictionary<string, string>();
                        // For function presets, the stored name-to-ID map is taken before the
                        // table is rebuilt, so the value-function translation can still resolve
                        // existing IDs. Dictionary.Add throws on a repeated name, which ends as
                        // BUILD_ERR.
                        if (request.Type == ScriptType.Function)
                        {
                            query.Type = (int)request.Type;
                            foreach (var nameID in await storage.QueryScriptsAsync((object)query))
                            {
                                dicNametoID.Add(nameID.Name, nameID.ID);
                            }
                        }
                        query.Table = request.Type.ToString();
                        // By this point the query also carries Table, which is the enum name of
                        // the requested type.
                        await storage.RebuildScriptTable((object)query);
                        request.reporter?.Report((evalProgress(), $"資料表已重建"));

                        query.Type = (int)request.Type;
                        var folders = await storage.QueryScriptFoldersAsync((object)query);
                        // Folders are deleted only when the query returned some.
                        if (folders.Any())
                        {
                            await storage.DeleteScriptFoldersAsync((object)query);
                        }
                        GlobalConfig.Logger.Information(string.Format("{0} 清理資料表 {1} 以及腳本資料夾。", sw.Elapsed, request.Type));
                        request.reporter?.Report((evalProgress(), $"腳本資料夾已清除"));
                        #endregion
                        sw.Restart();

                        /// <summary>
                        /// 2. 從檔案系統中讀取指定資料夾下的腳本。
                        /// </summary>
                        #region read script from folder
                        targets = Directory.GetFiles(request.Folder)
                            .AsParallel()
                            .Select(file =>
                            {
                                // A single file can hold several script documents, so the results
                                // are flattened. Because of AsParallel, the order of the targets
                                // need not follow the order of the files.
                                return XmlHelper.CreateScriptDocs(File.ReadAllText(file, Encoding.GetEncoding(950)));
                            }).SelectMany(s => s);

                        // Function builds also keep configuration scripts, since step 2.2 turns
                        // them into value functions.
                        targets = targets.Where(s => s.Scripttype == (int)request.Type ||
                            (request.Type.Is(ScriptType.Function) && s.Scripttype == (int)CONFIGURATION));

                        // Aggregate forces the query to run, gathering every ID that appears more
                        // than once into one message. The result selector throws when the list is
                        // not empty. Example: two documents with ID "A" give "找到 2 個重複的腳本。"
                        // followed by the group listing.
                        targets.GroupBy(s => s.ID).Where(g => g.Count() > 1)
                            .Aggregate(Tuple.Create(new StringBuilder(), new List<ScriptDoc>()), (a, g) =>
                            {
                                var m = a.Item1;
                                m.AppendLine($"group: '{g.Key}'");
                                foreach (var p in g)
                                {
                                    m.AppendLine($"{p}");
                                }
                                m.AppendLine();
                                a.Item2.AddRange(g);
                                return a;
                            },
                            a =>
                            {
                                if (a.Item2.Any() == false) return a;
                                a.Item1.Insert(0, Environment.NewLine);
                                a.Item1.Insert(0, $"找到 {a.Item2.Count()} 個重複的腳本。");
                                throw new InvalidOperationException($"{a.Item1}");
                            });
                        #endregion
                        /// <summary>
                        /// 2.1 更新資料夾腳本的擁有者
                        /// </summary>
                        #region Update the owner of the folder script
                        targets = targets.Select(s => { s.AppID = Config.AppID; s.UserID = Config.UserID; return s; });
                        #endregion

                        /// <summary>
                        /// 2.2 分離非歸組器、處於Pseudo狀態的功能
                        /// </summary>
                        #region Separation of non rearrangement, pseudo state functions
                        if (request.Type == ScriptType.Function)
                        {
                            // Materialized up front, so the plain function scripts are kept as
                            // they are and appended after the converted ones.
                            var poolpf = targets.Where(s => s.Scripttype == (int)ScriptType.Function).ToList();

                            // A configuration script that fails translation yields null and is
                            // dropped. On success, the script takes on the value function's name,
                            // ID, type and XS, and is tagged with the stored prototype's ID.
                            targets = targets.Where(s => s.Scripttype == (int)CONFIGURATION)
                                .Select(async s =>
                                {
                                    // The first (and only) one.
                                    ScriptDoc vfunc = null;
                                    if (TranslatePresetFunctionToValueFunction(s, dicNametoID, out vfunc) == false)
                                    {
                                        return null;
                                    }

                                    // Looks up the stored configuration script with the same name
                                    // and type. First throws when nothing matches, which fails the
                                    // build.
                                    ScriptDoc d = (await storage.QueryScriptsAsync(new
                                    {
                                        Preset = Config.UserID,
                                        Name = s.Name,
                                        Type = s.Scripttype
                                    })).First();

                                    s.Name = vfunc.Name;
                                    s.ID = vfunc.ID;
                                    s.Scripttype = vfunc.Scripttype;
                                    s.XS = vfunc.XS;
                                    s.Extra.Set(new BrideVo.Script.Property.Extra.PrototypeID() { val = d.ID });

                                    // Any existing VFID is removed before the new one is set, so
                                    // the stored prototype points only to this value function. The
                                    // change is saved right away.
                                    d.Extra.Remove(typeof(BrideVo.Script.Property.Extra.VFID));
                                    d.Extra.Set(new BrideVo.Script.Property.Extra.VFID() { val = vfunc.ID });
                                    await storage.UpdateScriptsAsync(d);
                                    return s;
                                }).Select(t => t.Result).Where(s => s != null)
                                .Concat(poolpf);

                            // Materializing here runs the conversions and their storage updates
                            // once, rather than on every later enumeration.
                            targets = targets.ToList();
                        }
                        #endregion

                        /// <summary>
                        /// 4. 檔案系統的腳本資料夾資訊更新
                        /// </summary>
                        #region Update script folder information from file system
                        var folderScripts = targets.Where(s => !s.Folder.IsRoot());
                        // Creates every missing level of each script's folder path, from the
                        // deepest level up to the top. Example: "a/b" splits into ["a","b"]; i=1
                        // checks folder "b" under "/a/", then i=0 checks "a" under "/".
                        foreach (var script in folderScripts)
                        {
                            // get parent folder path
                            string sParentPath = script.Folder.Name;

                            // get folder list
                            string[] Folders = script.Folder.Name.Split('/');

                            // script.Folder.Name-based folder hierarchy
                            for (int i = Folders.Length - 1; i >= 0; i--)
                            {
                                // Level i's parent path is built from the first i segments. Only
                                // the top level gets the root "/".
                                if (i != 0)
                                {
                                    // get parent folder path
                                    sParentPath = "/" + string.Join("/", Folders, 0, i) + "/";
                                }
                                else
                                {
                                    sParentPath = "/";
                                }

                                var folderQuery = new
                                {
                                    Preset = Config.UserID,
                                    Folder = Folders[i],
                                    Type = script.Scripttype,
                                    ParentPath = sParentPath
                                };

                                // A folder is inserted only when the query returns an
                                // IEnumerable<FolderDoc> with no element.
                                if (await storage.QueryScriptFoldersAsync(folderQuery) is IEnumerable<FolderDoc> ss
                                    && ss.FirstOrDefault() == null)
                                {
                                    await storage.InsertScriptFoldersAsync(folderQuery);
                                }
                            }
                        }
                        #endregion

                        /// <summary>
                        /// 5. 讀取Script
                        /// </summary>
                        #region Read Scripts
                        db_script = targets.ToList();
                        // db_script is kept as a separate list; the finally block copies its
                        // PlotList and Extra data back onto targets before saving.
                        targets = targets.ToList();
                        GlobalConfig.Logger.Information(string.Format("{0} 讀取 \"{1}\" 下的 {2} 腳本。", sw.Elapsed, request.Folder, request.Type));

                        request.reporter?.Report((evalProgress(), $"已讀取 {targets.Count()} 個腳本"));
                        #endregion
                        sw.Restart();

                        /// <summary>
                        /// 6. 插入腳本
                        /// </summary>
                        #region Insert into sqlite
                        await storage.InsertScriptsAsync(targets);
                        // Insertion happens before dependency ordering, so the stored records
                        // exist even if a later stage fails.
                        GlobalConfig.Logger.Information(string.Format("{0} 插入 {1} 個腳本至 {2}。", sw.Elapsed, targets.Count(), storage));
                        request.reporter?.Report((evalProgress(), "所有腳本已新增至儲存媒體中"));
                        #endregion
                    }
                    else
                    {
                        // With no folder, db_script is never assigned and the build uses the
                        // stored scripts of this type.
                        targets = await storage.QueryScriptsAsync(new { Preset = Config.UserID, Type = (int)request.Type });
                    }

                    /// <summary>
                    /// 7. 計算相依性
                    /// </summary>
                    #region Calculate Dependencies
                    try
                    {
                        // Replaces targets with the scripts in build order, which is also the
                        // order in which they are translated below.
                        targets = await Config.DependentGraphHelper
                            .GetBuildOrderAsync(targets, tracker, cts.Token, false, true);

                        GlobalConfig.Logger.Information(string.Format("{0} 分析 {1} 個 {2} 腳本相依性。", sw.Elapsed, targets.Count(), request.Type));

                        request.reporter?.Report((evalProgress(), $"腳本相依性分析完成"));
                    }
                    catch (Exception e)
                    {
                        // Sets BUILD_ERR here and rethrows, so the outer catch leaves this status
                        // and message in place.
                        e = e.Normalize();
                        GlobalConfig.Logger.Error(e, "{0}", request);
                        response.Status = CompileStatus.BUILD_ERR;
                        response.Message = e.Message;
                        throw;
                    }
                    finally
                    {
                        sw.Restart();
                    }
                    #endregion

                    /// <summary>
                    /// 9. 開始翻譯腳本。
                    /// </summary>
                    #region Translate Scripts
                    DateTime compile_time = DbHelper.SQLite.Now;
                    // The Begin/End pair brackets every per-script translation for this type. End
                    // runs even when some scripts failed.
                    m_translate_helper.BeginTranslateScripts(request.Type);
                    Stopwatch lsw = new Stopwatch();
                    lsw.Start();
                    foreach (var script in targets)
                    {
                        // Every target gets the same compile time, including targets that fail
                        // below.
                        script.LastCompileTime = compile_time;

                        /////////////////////////////////////////////////////////////////////////
                        IELTree tree = null;
                        try
                        {
                            // A parse failure sets SRC_ERR and adds the exception to
                            // response.Exceptions. Only an ELException adds its line and position
                            // to CompileMsg. The script then skips translation.
                            tree = await script.ParsingTree;
                        }
                        catch (Exception e)
                        {
                            e = e.Normalize();
                            script.CompileStatus = CompileStatus.SRC_ERR;
                            if (e is XQScriptParser.ELException)
                            {
                                var ee = e as XQScriptParser.ELException;
                                script.CompileMsg = $"{e.Message} At Line:[{ee.SrcLineNumber}] Pos:[{ee.SrcPosition}]";
                            }

                            response.Exceptions.Add(new CompileException(script, e));
                            GlobalConfig.Logger.Error(e, "{0}", script);
                            continue;
                        }
                        finally
                        {
                            sw.Restart();
                        }

                        /////////////////////////////////////////////////////////////////////////
                        try
                        {
                            await m_translate_helper.TranslateScripts(script, tree, request.Lang);
                        }
                        catch (Exception e)
                        {
                            // Translation failures set TRANSL_ERR but, unlike parse failures, are
                            // not added to response.Exceptions.
                            script.CompileStatus = CompileStatus.TRANSL_ERR;
                            script.CompileMsg = e.Message;
                            GlobalConfig.Logger.Error(e, "{0}", script);
                            continue;
                        }
                        finally
                        {
                            sw.Restart();
                        }

                        /////////////////////////////////////////////////////////////////////////
                        script.CompileStatus = CompileStatus.OK;
                        script.CompileMsg = string.Empty;
                    }
                    await m_translate_helper.EndTranslateScripts();
                    GlobalConfig.Logger.Information(string.Format("{0} 翻譯 {1} 個 {2} 腳本完成。", lsw.Elapsed, targets.Count(), request.Type));

                    request.reporter?.Report((evalProgress(), $"腳本翻譯完成"));

                    try
                    {
                        // If any script failed, the whole build stops before the external compile.
                        // The message lists the failed names in quotes, e.g. "App/User Function: [
                        // \"a\", \"b\" ]".
                        if (targets.Any(s => s.CompileStatus != CompileStatus.OK))
                        {
                            response.Status = CompileStatus.CMPL_ERR;
                            response.Message = $"{Config.AppID}/{Config.UserID} {request.Type}: [ {string.Join(", ", targets.Where(i => i.CompileStatus != CompileStatus.OK).Select(i => "\"" + i.Name + "\""))} ]";
                            throw new ApplicationException(response.Message);
                        }
                    }
                    catch (Exception e)
                    {
                        // Logs each failed script's ID, status and message, then rethrows so that
                        // the CMPL_ERR status set above is kept.
                        GlobalConfig.Logger.Error(e, "{0}", new
                        {
                            message = (string.Join(Environment.NewLine,
                            targets.Where(i => i.CompileStatus != CompileStatus.OK)
                                    .Select(i => $"\"{i.Name}\"({i.ID}): {i.CompileStatus} \"{i.CompileMsg}\""))),
                        });
                        throw;
                    }
                    finally
                    {
                        sw.Restart();
                    }

                    #endregion

                    /// <summary>
                    /// 11. 執行外部編譯。
                    /// </summary>
                    #region  CPP/CS compilation
                    try
                    {
                        CompileProcess process = new CompileProcess(stage, request.Lang);
                        // The external process gets only the time that remains; for example, after
                        // 5 minutes have passed it gets 25.
                        process.ExecutionTimeout = timeout - (DateTime.UtcNow - start_at);

                        var exec_result = await process.CompilePresetAsync(request.Type, stage.ReferenceFiles, cts.Token);
                        if (exec_result.ExitCode == 0)
                        {
                            // The MD5 of the output DLL, written as lowercase two-digit hex (byte
                            // 0x0A becomes "0a"), gives a 32-character Identify that all targets
                            // of this build share.
                            byte[] checksum = await target_path.ComputeMd5Async(cts.Token);
                            string id = string.Join(string.Empty, checksum.Select(i => $"{i:x2}"));
                            DateTime last_compiled_ok_time = DbHelper.SQLite.Now;

                            foreach (var script in targets)
                            {
                                script.LastCompileOKTime = last_compiled_ok_time;
                                script.Identify = id;
                            }

                            /// 11.1 "<resources/>" element created by external command.
                            response.resources = exec_result.resources;
                        }
                        else
                        {
                            // A nonzero exit code is turned into an exception that carries stdout
                            // and stderr, which ends as EXEC_ERR.
                            throw new ApplicationException("StdOut=" + exec_result.StdOut + ", StdErr=" + exec_result.StdErr);
                        }

                        GlobalConfig.Logger.Information(string.Format("{0} 外部編譯器編譯 {1} 個 {2} 腳本完成。", sw.Elapsed, targets.Count(), request.Type));
                        request.reporter?.Report((evalProgress(), "已編譯所有腳本到目的地"));
                    }
                    catch (Exception e)
                    {
                        e = e.Normalize();
                        GlobalConfig.Logger.Error(e, "{0}", request.Type);
                        response.Status = CompileStatus.EXEC_ERR;
                        response.Message = e.Message;
                        throw;
                    }
                    finally
                    {
                        sw.Restart();
                    }
                    #endregion

                }
                catch (Exception e)
                {
                    // Gives BUILD_ERR only to exceptions that no stage has already given a status.
                    // The exception is not rethrown, so the caller learns of failure from Status
                    // and Message.
                    if (response.Status == CompileStatus.OK)
                    {
                        e = e.Normalize();
                        GlobalConfig.Logger.Error(e, "{0}", request);
                        response.Status = CompileStatus.BUILD_ERR;
                        response.Message = e.Message;
                    }
                }
                finally
                {
                    try
                    {
                        // Runs whether the build succeeded or not, so every script's compile
                        // status, times and identity are saved.
                        targets.CopyPlotList(db_script);
                        targets.CopyExtra(db_script);

                        await storage.UpdateScriptsAsync(targets);
                        GlobalConfig.Logger.Information(string.Format("{0} 更新 {1} 個 {2} 腳本。", sw.Elapsed, targets.Count(), request.Type));

                        request.reporter?.Report((evalProgress(), $"已更新編譯後腳本狀態"));
                        sw.Restart();
                    }
                    catch (Exception e)
                    {
                        e = e.Normalize();
                        GlobalConfig.Logger.Error(e, "{0}", request);
                        // A save failure replaces any earlier status with SQLT_ERR.
                        response.Status = CompileStatus.SQLT_ERR;
                        response.Message = e.Message;
                    }
                    finally
                    {
                        sw.Restart();
                    }

                    // A single summary line with the total time, the request's type, folder and
                    // language, and the final status and message.
                    GlobalConfig.Logger.Information(string.Format("{0} {1} {2}={3} {4}=\"{5}\" {6}={7} {8}={9} {10}=\"{11}\"",
                        total_sw.Elapsed, nameof(CompilePresetAsync),
                        nameof(request.Type), request.Type,
                        nameof(request.Folder), request.Folder,
                        nameof(request.Lang), request.Lang,
                        nameof(response.Status), response.Status,
                        nameof(response.Message), response.Message));
                }

                // Failures caught in the try block reach the caller only through the returned
                // Status and Message.
                return response;
            }
        }
        #endregion
        #endregion
    }
}
