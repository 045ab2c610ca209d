/*
 * Compiles one script end to end and records the outcome in storage. CompileScriptAsync first
 * looks the script up by id, type, app and user, and inserts it when no row exists. It then runs
 * the stages in a fixed order: delete the old output and remote DLL, parse (local ranks first),
 * translate, optionally beautify, run the external compile process, hash the output, write the
 * script log and upload the DLL. Each stage's catch sets its own CompileStatus and message on the
 * script before rethrowing, so the first stage that fails decides the status. A finally block
 * turns that status into the returned dynamic result and into one storage update, which for an
 * existing row carries only the changed columns.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using XQScriptParser;
using BrideVo;
using BrideVo.Common;
using BrideVo.Common.Data;
using BrideVo.Common.Log;
using BrideVo.Common.Process;
using BrideVo.Common.Script;
using static BrideVo.Data.DbHelper;
using BrideVo.Script;
using BrideVo.Compile;
using BrideVo.Util;
using static BrideVo.Xml.XmlHelper;
using BrideVo.Script.Property.Plot;
using BrideVo.Script.Property.Arg;
using CalteTor;

namespace XSLynxCompile
{
    /// <summary>腳本編譯器。</summary>
    public partial class ScriptCompiler
    {
        /// <summary>
        /// 編譯腳本。
        /// </summary>
        /// <param name="request">腳本編譯請求。</param>
        /// <returns>腳本編譯結果。</returns>
        public async Task<dynamic> CompileScriptAsync(CompileRequest request)
        {
            // Sets the thread culture from request.Lang for messages produced during the run; the
            // culture is cleared at the final return.
            ELException.SetThreadCulture(request.Lang);
            // The timeout starts counting at construction, so it spans the whole method. Its token
            // goes only to the output delete, the compile process and the MD5 hash; the storage
            // and HTTP calls do not receive it.
            using (CancellationTokenSource source = new CancellationTokenSource(request.ExecutionTimeout))
            {
                ScriptDoc script = request.Script;
                var workStage = request.WorkStage;
                IStorage storage = request.Storage;
                // Path of the compiled DLL for this work stage. It is deleted before compiling,
                // hashed after a successful compile, uploaded, and then removed unless Verbose is
                // set.
                var outpath = script.EvalOutputPath(request.WorkStage);
                // Stage timer shared by every log line. Each stage's finally restarts it, so each
                // logged elapsed value covers only that stage. It first starts at the Restart
                // after the query.
                var swInner = new Stopwatch();
                request.OnCompileBegin(null);
                // Stored copy of the script, if any. A non-null value means this run updates an
                // existing row, and its plot styles, axes and column values are compared with the
                // new ones in the finally block.
                ScriptDoc tmp = null;
                // Dynamic result returned to the caller; resultMembers views the same object as a
                // dictionary, so the finally block can test whether a Failed member was assigned.
                dynamic result = new ExpandoObject();
                IDictionary<string, object> resultMembers = result as IDictionary<string, object>;
                result.ScriptId = script.ID;

                try
                {
                    // FirstOrDefault yields null when no row matches the four keys, which leads to
                    // the insert below.
                    tmp = (await storage.QueryScriptsAsync(new { Id = script.ID, Type = script.Scripttype, AppId = script.AppID, UserId = script.UserID }).ConfigureAwait(false)).FirstOrDefault();
                    GlobalConfig.Logger.Information(string.Format("{0,10}ms {1} 查詢腳本。", swInner.Elapsed.TotalMilliseconds, script));
                }
                catch (Exception e)
                {
                    e = e.Normalize();
                    GlobalConfig.Logger.Error(e, "{0}", new { script, elapsed = swInner.Elapsed });
                    // A failed lookup returns at once with ExceptionUpload; nothing is compiled
                    // and no update is attempted.
                    result.Failed = true;
                    result.Status = CompileStatus.ExceptionUpload;
                    result.Exception = e;
                    return result;
                }
                finally
                {
                    swInner.Restart();
                }

                // One SQLite.Now value serves as creation, update and LastCompileTime, so these
                // fields agree for a new script.
                DateTime timestamp = SQLite.Now;
                if (tmp == null)
                {
                    script.CreateTime = timestamp;
                    script.UpdateTime = timestamp;
                    // A new script without a status mask is inserted with "2"; an existing mask is
                    // kept.
                    if (script.StatusMask == null)
                    {
                        script.StatusMask = "2";
                    }
                    try
                    {
                        // The row is inserted before compiling, so the update in the finally block
                        // has a row to change even when compilation fails.
                        await storage.InsertScriptsAsync(script).ConfigureAwait(false);
                        GlobalConfig.Logger.Information(string.Format("{0,10}ms {1} 插入腳本。", swInner.Elapsed.TotalMilliseconds, script));
                    }
                    catch (Exception e)
                    {
                        e = e.Normalize();
                        GlobalConfig.Logger.Error(e, "{0}", new { script, elapsed = swInner.Elapsed });
                        // Insert failures also return early with ExceptionUpload and skip every
                        // compile stage.
                        result.Failed = true;
                        result.Status = CompileStatus.ExceptionUpload;
                        result.Exception = e;
                        return result;
                    }
                    finally
                    {
                        swInner.Restart();
                    }
                }

                // Captured once because it later decides seed regeneration, style copying and
                // which columns the update sends.
                bool isUpdate = tmp != null;
                // Default timestamp for the uploaded DLL's version tag; a successful compile
                // replaces it with the process exit time.
                DateTime exitTime = DateTime.Now;
                try
                {
                    try
                    {
                        // The script starts the run as Success with an empty message. Any stage
                        // catch below overwrites both before rethrowing, and the upload check
                        // later depends on this reset.
                        script.CompileMsg = string.Empty;
                        script.CompileStatus = CompileStatus.Success;
                        script.LastCompileTime = timestamp;

                        try
                        {
                            // A locked output file aborts the run with ExceptionDelete and the
                            // message that the script is running.
                            if (File.Exists(outpath) && Utils.IsFileLocked(new FileInfo(outpath)))
                            {
                                throw new Exception("The script is running. Stop it before compiling.");
                            }
                            await IoExtensions.DeleteFileAsync(outpath, source.Token);
                            if (GlobalConfig.peltaRenHttpClient != null)
                            {
                                // The remote DLL name gains a BT_ prefix for scripts of type 1 in
                                // Backtest mode, so DLLName x.dll becomes BT_x.dll. The upload
                                // uses the same rule.
                                var status = await GlobalConfig.peltaRenHttpClient.DeleteDLLAsync(script.AppID, script.UserID, script.Scripttype == 1 && request.Tracker.Mode == EngineMode.Backtest ? "BT_" + script.DLLName : script.DLLName).ConfigureAwait(false);
                                // Only status 500 is logged as a failure. No status stops the run,
                                // and the over-5000 ms check below only logs.
                                if (status == 500)
                                {
                                    GlobalConfig.Logger.Error(string.Format("{0,10}ms {1} 刪除DLL失敗 status:{2}", swInner.Elapsed.TotalMilliseconds, request.Script, status));
                                }
                                else
                                {
                                    GlobalConfig.Logger.Information(string.Format("{0,10}ms {1} 刪除DLL成功", swInner.Elapsed.TotalMilliseconds, request.Script));
                                }
                                if (swInner.Elapsed.TotalMilliseconds > 5000)
                                {
                                    GlobalConfig.Logger.Error(string.Format("{0,10}ms {1} 刪除DLL超時 status:{2}", swInner.Elapsed.TotalMilliseconds, request.Script, status));
                                }
                            }
                            GlobalConfig.Logger.Information(string.Format("{0,10}ms {1} 刪除 \"{2}\"。", swInner.Elapsed.TotalMilliseconds, script, outpath));
                        }
                        catch (Exception e)
                        {
                            e = e.Normalize();
                            GlobalConfig.Logger.Error(e, "{0}", new { outpath, elapsed = swInner.Elapsed });
                            script.CompileStatus = CompileStatus.ExceptionDelete;
                            script.CompileMsg = e.Message;
                            throw;
                        }
                        finally
                        {
                            swInner.Restart();
                        }

                        IELTree tree = null;
                        try
                        {
                            // Local ranks are parsed one at a time. Each parse runs on the thread
                            // pool, and its task is stored on the rank's ParsingTree and awaited
                            // before the next one starts. The translate stage can then await the
                            // same completed task without parsing again.
                            if (script.LocalRanks.Any())
                            {
                                foreach (var rank in script.LocalRanks)
                                {
                                    rank.Key.ParsingTree = Task.Run(() => m_parse_helper.ParseScript(rank.Key, request.Tracker));
                                    await rank.Key.ParsingTree;
                                }
                            }
                            // A ParsingTree already set on the script is reused. Otherwise the
                            // helper is switched to the request's analysis mode and parses
                            // synchronously on this thread.
                            if (script.ParsingTree != null)
                            {
                                tree = await script.ParsingTree;
                            }
                            else
                            {
                                m_parse_helper.SetAnalysisMode(request.AnalysisMode);
                                tree = m_parse_helper.ParseScript(script, request.Tracker);
                            }
                            GlobalConfig.Logger.Information(string.Format("{0,10}ms {1} 剖析腳本。", swInner.Elapsed.TotalMilliseconds, script));
                        }
                        catch (Exception e)
                        {
                            e = e.Normalize();
                            GlobalConfig.Logger.Error(e, "{0}", new { script, hasParsingTree = script.ParsingTree != null, elapsed = swInner.Elapsed });
                            script.CompileMsg = e.Message;
                            script.CompileStatus = CompileStatus.ExceptionParse;
                            throw;
                        }
                        finally
                        {
                            swInner.Restart();
                        }

                        try
                        {
                            // Local ranks are translated before the script itself, each from its
                            // stored parse tree. LocalRanks is cleared only after the script
                            // translates, so a translate failure leaves them in place.
                            if (script.LocalRanks.Any())
                            {
                                foreach (var rank in script.LocalRanks)
                                {
                                    m_translate_helper.TranslateLocalRank(rank.Key, await rank.Key.ParsingTree, request.Lang, request.IsDebugMode);
                                }
                            }
                            await m_translate_helper.TranslateScript(script, tree, request.Lang, request.IsDebugMode).ConfigureAwait(false);
                            script.LocalRanks.Clear();
                            GlobalConfig.Logger.Information(string.Format("{0,10}ms {1} 翻譯腳本。", swInner.Elapsed.TotalMilliseconds, script));
                        }
                        catch (Exception e)
                        {
                            GlobalConfig.Logger.Error(e, "{0}", new { script, elapsed = swInner.Elapsed });
                            script.CompileMsg = e.Message;
                            script.CompileStatus = CompileStatus.ExceptionTranslate;
                            throw;
                        }
                        finally
                        {
                            swInner.Restart();
                        }

                        // Optional formatting step between translation and compilation, run only
                        // when the request asks for it.
                        if (request.IsNeedBeautify)
                        {
                            CompileExtension.Beautify(script);
                            GlobalConfig.Logger.Information(string.Format("{0,10}ms {1} 格式化腳本腳本。", swInner.Elapsed.TotalMilliseconds, script));
                        }
                        // Restarted whether or not beautification ran, so the compile stage's
                        // elapsed time excludes it.
                        swInner.Restart();

                        var compileProcess = new CompileProcess(workStage, request.Lang);
                        try
                        {
                            // Only non-preset functions count against UsedFunctionLimit. With a
                            // limit of 10, eleven user functions fail the stage with
                            // ExceptionController before the compiler starts.
                            if (script.UsedFunctions.Count(w => w.IsPreset == false) > UsedFunctionLimit)
                            {
                                throw new Exception(string.Format("使用超過{0}個函數，請減少函數量。", UsedFunctionLimit));
                            }

                            // Compiles the translated script with the work stage's reference
                            // files; the token cancels it once ExecutionTimeout has elapsed.
                            var procRst = await compileProcess.CompileAsync(script, workStage.ReferenceFiles, source.Token).ConfigureAwait(false);
                            // A nonzero exit code becomes an ApplicationException carrying the
                            // exit code, stdout and stderr, so the compiler output ends up in
                            // CompileMsg.
                            if (procRst.ExitCode != 0)
                            {
                                var msg = new StringBuilder();
                                msg.AppendLine($"ExitCode: {procRst.ExitCode}");
                                msg.AppendLine($"StdOut: {procRst.StdOut}");
                                msg.AppendLine($"StdErr: {procRst.StdErr}");
                                throw new ApplicationException(msg.ToString());
                            }
                            // Separate timer that covers the hash; its value is logged next to the
                            // hash.
                            Stopwatch watch = new Stopwatch();
                            watch.Start();
                            // Identify is the MD5 of the output DLL in lowercase hex, two digits
                            // per byte. Byte 0x0A becomes "0a", and the 16-byte digest becomes a
                            // 32-character string. On success it is later copied to the script's
                            // Identify.
                            result.Identify = string.Join(string.Empty, (await IoExtensions.ComputeMd5Async(outpath, source.Token)).Select(i => string.Format("{0:x2}", i)));
                            GlobalConfig.Logger.Information(string.Format("{0,10}ms {1} 編譯成功 -> \"{2}\"({3}@{4})。", swInner.Elapsed.TotalMilliseconds, request.Script, outpath, (object)result.Identify, watch.Elapsed));
                            // The process exit time becomes part of the version tag sent with the
                            // upload.
                            exitTime = procRst.ExitTime;
                        }
                        catch (Exception e)
                        {
                            e = e.Normalize();
                            // The log includes the compiler's file name and arguments from the
                            // process start info, alongside the output path.
                            GlobalConfig.Logger.Error(e, "{0}", new { script, outpath, elapsed = swInner.Elapsed, compileProcess.StartInfo.FileName, compileProcess.StartInfo.Arguments });
                            script.CompileMsg = e.Message;
                            script.CompileStatus = CompileStatus.ExceptionController;
                            throw;
                        }
                        finally
                        {
                            swInner.Restart();
                        }

                        // When LogDir is configured, the compiled script is also written to the
                        // script log. A failure there is only logged and does not change the
                        // compile status.
                        if (GlobalConfig.LogDir != null)
                        {
                            try
                            {
                                await new StorageScriptLog().InsertScriptsAsync(script).ConfigureAwait(false);
                            }
                            catch (Exception e2)
                            {
                                GlobalConfig.Logger.Error(string.Format("{0}: 腳本Log插入失敗 {1}", script.ID, e2));
                            }
                        }

                        // Upload happens only when every stage above left the status at Success
                        // and an HTTP client is configured.
                        if (script.CompileStatus == CompileStatus.Success && GlobalConfig.peltaRenHttpClient != null)
                        {
                            swInner.Restart();
                            try
                            {
                                // The version tag joins DllFileVersion and the exit time in ticks
                                // with a semicolon.
                                var res = await GlobalConfig.peltaRenHttpClient.PostDLLAsync(script.AppID, script.UserID, outpath, script.Scripttype == 1 && request.Tracker.Mode == EngineMode.Backtest ? "BT_" + script.DLLName : script.DLLName, $"{GlobalConfig.DllFileVersion};{exitTime.Ticks}").ConfigureAwait(false);
                                // Any status other than 200 is logged and then thrown, which turns
                                // a compiled script into an ExceptionLoad failure.
                                if (res == 200)
                                {
                                    GlobalConfig.Logger.Information(string.Format("{0,10}ms {1} 上傳DLL成功", swInner.Elapsed.TotalMilliseconds, script));
                                }
                                else
                                {
                                    GlobalConfig.Logger.Error(string.Format("{0,10}ms {1} 上傳DLL失敗 status:{2}", swInner.Elapsed.TotalMilliseconds, script, res));
                                    throw new System.ApplicationException(string.Format("上傳DLL失敗 status:{0}", res));
                                }

                                // The over-5000 ms check only logs; it never fails the upload.
                                if (swInner.Elapsed.TotalMilliseconds > 5000)
                                {
                                    GlobalConfig.Logger.Information(string.Format("{0,10}ms {1} 上傳DLL超時 status:{2}", swInner.Elapsed.TotalMilliseconds, script, res));
                                }
                            }
                            catch (Exception e)
                            {
                                IDictionary<string, object> param = new ExpandoObject();
                                e = e.Normalize();
                                GlobalConfig.Logger.Error(e, "{0}", new { script, param = "{" + string.Join(", ", param.Select(i => string.Format("{0}: \"{1}\"", i.Key, i.Value))) + "}" });
                                // Upload failures set Failed, Status and Exception on the result
                                // directly and set ExceptionLoad on the script; the finally block
                                // then reports the failure.
                                result.Failed = true;
                                result.Status = CompileStatus.ExceptionLoad;
                                result.Exception = e;
                                script.CompileMsg = e.Message;
                                script.CompileStatus = CompileStatus.ExceptionLoad;
                                throw;
                            }

                            // This deletion sits inside the upload branch, so without an HTTP
                            // client the local DLL is kept. Outside Verbose mode an uploaded DLL
                            // is removed, and a delete failure is only logged.
                            if (!GlobalConfig.Verbose)
                            {
                                try
                                {
                                    File.Delete(outpath);
                                }
                                catch (Exception e)
                                {
                                    GlobalConfig.Logger.Error(string.Format("{0,10}ms 刪除dll失敗:{1}, ex:{2}", swInner.Elapsed.TotalMilliseconds, outpath, e));
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Stage exceptions end here and are not rethrown. The status set by the
                        // failing stage's catch stays on the script, and the exception is kept so
                        // the finally block can append its message text.
                        result.Exception = e;
                    }
                }
                finally
                {
                    // pm holds the update values. Members are added only for columns that are new
                    // or changed, and an ExpandoObject has no member for anything that was never
                    // assigned.
                    dynamic pm = new ExpandoObject();
                    // The success time is shifted by the request's server time offset; an offset
                    // of 30 seconds records SQLite.Now plus 30 seconds.
                    DateTime lastCompileOKTime = SQLite.Now.AddSeconds(request.ServerTimeOffset.TotalSeconds);
                    try
                    {
                        // Exactly one of Succeeded or Failed is set here from the script's status,
                        // and result.Status mirrors that status. An ExceptionLoad set by the
                        // upload catch stays a failure.
                        if (script.CompileStatus == CompileStatus.Success)
                        {
                            result.Succeeded = true;
                        }
                        else
                        {
                            result.Failed = true;
                        }
                        result.Status = script.CompileStatus;

                        // The row is addressed with the compiler's configured app and user ids,
                        // not the script's, plus the result's script id. The type comes from the
                        // stored row when there is one.
                        pm.AppId = this.Config.AppID;
                        pm.UserId = this.Config.UserID;
                        pm.Id = result.ScriptId;
                        pm.Type = tmp?.Scripttype ?? script.Scripttype;
                        pm.Version = script.Version;
                        pm.LastCompileTime = script.LastCompileTime;
                        // Parse warnings are returned whether or not compilation succeeded.
                        result.Warnings = script.ParseWarnings;

                        // A Failed member exists whenever the status is not Success, because the
                        // branch above has just assigned it.
                        if (resultMembers.ContainsKey("Failed"))
                        {
                            script.CompileStatus = result.Status;
                            // The message of every inner exception, with aggregate exceptions
                            // unwrapped, is appended on its own line to the stage's message.
                            foreach (var inner in BrideVo.Common.Extensions.UnwrapAggregateException(result.Exception as Exception))
                            {
                                script.CompileMsg = script.CompileMsg + "\r\n" + inner.Message;
                            }
                            // A failed compile clears the last-success time and Identify, so no
                            // previous DLL hash stays attached to the script.
                            script.LastCompileOKTime = SQLite.DateTimeDefault;
                            script.Identify = string.Empty;
                            pm.CompileStatus = (int)script.CompileStatus;
                            pm.CompileMsg = script.CompileMsg;
                            pm.LastCompileOKTime = script.LastCompileOKTime;
                            pm.Identify = script.Identify;
                        }
                        else
                        {
                            // A new seed GUID is generated for a new script, or whenever
                            // Utils.IsNeedChangeSeed reports a change against the stored parameter
                            // list. The plot list on the next line follows the same rule.
                            if (!isUpdate || Utils.IsNeedChangeSeed(script.ParamList, tmp?.ParamList)) { script.ParamList.seed = Guid.NewGuid().ToString(); }
                            if (!isUpdate | Utils.IsNeedChangeSeed(script.PlotList, tmp?.PlotList)) { script.PlotList.seed = Guid.NewGuid().ToString(); }
                            // For an update, each new plot takes its style from the stored plot
                            // with the same number and plotType, and the stored axes replace the
                            // new ones. User styling therefore survives recompilation, and plots
                            // without a match keep their defaults.
                            if (isUpdate)
                            {
                                foreach (var plot in script.PlotList.GetPlotCollection())
                                {
                                    var plot2 = tmp.PlotList.GetPlotCollection().Where(w => w.number == plot.number && w.plotType == plot.plotType).FirstOrDefault();
                                    if (plot2 != null)
                                    {
                                        plot.CopyStyle(plot2);
                                    }
                                }

                                if (tmp.PlotList.GetAxises() != null)
                                {
                                    script.PlotList.Remove(script.PlotList.GetAxises());
                                    script.PlotList.Add(tmp.PlotList.GetAxises());
                                }
                                GlobalConfig.Logger.Information(string.Format("{0,10}ms {1} 更新指標樣式。", swInner.Elapsed.TotalMilliseconds, script));
                            }

                            // Success fields are written after the style merge, so the PlotList
                            // comparison below sees the merged list.
                            script.CompileStatus = CompileStatus.Success;
                            script.CompileMsg = string.Empty;
                            script.LastCompileOKTime = lastCompileOKTime;

                            script.Identify = result.Identify as string;
                            pm.CompileStatus = (int)script.CompileStatus;
                            pm.CompileMsg = script.CompileMsg;
                            pm.Identify = result.Identify;
                            pm.LastCompileOKTime = script.LastCompileOKTime;

                            // For a new script every compiled column is sent; for an update, each
                            // column is sent only when it differs from the stored copy. The
                            // null-conditional comparisons treat a missing stored list as
                            // different.
                            if (!isUpdate || script.RetType != tmp.RetType)
                            {
                                pm.RetType = script.RetType;
                            }

                            if (!isUpdate || tmp.PlotList?.Equals(script.PlotList) != true)
                            {
                                pm.PlotList = script.PlotList.ToString();
                            }

                            if (!isUpdate || !script.ParamList.Equals(tmp.ParamList))
                            {
                                pm.ParamList = script.ParamList.ToString();
                            }

                            if (!isUpdate || tmp.PresetFunctionList?.Equals(script.PresetFunctionList) != true)
                            {
                                pm.PresetFuncList = script.PresetFunctionList.Serialize();
                            }

                            if (!isUpdate || tmp.UserFunctionList?.Equals(script.UserFunctionList) != true)
                            {
                                pm.UserFuncList = script.UserFunctionList.Serialize();
                            }

                            if (!isUpdate || !script.Extra.Equals(tmp.Extra))
                            {
                                pm.Extra = script.Extra.ToString();
                            }

                            ELExecType execType = script.ExecType;
                            if (!isUpdate || !execType.Equals(tmp.ExecType))
                            {
                                pm.ExecType = script.ExecType;
                            }
                        }

                        // Descriptive fields are compared only for updates, because the insert
                        // already stored them for a new script. A null new value is never sent,
                        // because the ?. comparison then yields null rather than false.
                        if (isUpdate)
                        {
                            if (script.Name?.Equals(tmp.Name) == false)
                            {
                                pm.Name = script.Name;
                            }

                            if (script.Folder?.FullPath.Equals(tmp.Folder.FullPath) == false)
                            {
                                pm.Folder = script.Folder.FullPath;
                            }

                            if (script.StatusMask?.Equals(tmp.StatusMask) == false)
                            {
                                pm.StatusMask = script.StatusMask;
                            }

                            // XS is also sent again whenever the script's Version is not 3, even
                            // if it is unchanged.
                            if (script.XS?.Equals(tmp.XS) == false || script.Version != 3)
                            {
                                pm.XS = script.XS;
                            }

                            if (script.Description?.Equals(tmp.Description) == false)
                            {
                                pm.Description = script.Description;
                            }
                        }

                        GlobalConfig.Logger.Information(string.Format("{0,10}ms {1} 更新腳本。", swInner.Elapsed.TotalMilliseconds, request.Script));

                        // One update writes the outcome of the whole run, and it runs even after a
                        // stage has failed.
                        await request.Storage.UpdateScriptsAsync(pm).ConfigureAwait(false);
                    }
                    catch (Exception e)
                    {
                        // A failed update marks the result ExceptionUpload while the script object
                        // gets ExceptionController, so callers reading result.Status see the
                        // update failure.
                        e = e.Normalize();
                        GlobalConfig.Logger.Error(e, "{0}", new { script, param = "{" + string.Join(", ", (pm as IDictionary<string, object>).Select(i => string.Format("{0}: \"{1}\"", i.Key, i.Value))) + "}" });
                        result.Failed = true;
                        result.Status = CompileStatus.ExceptionUpload;
                        result.Exception = e;
                        script.CompileMsg = e.Message;
                        script.CompileStatus = CompileStatus.ExceptionController;
                    }
                    finally
                    {
                        swInner.Restart();
                    }
                }

                // Reached only when the storage lookup and insert succeeded; compile failures
                // still return here with the result filled in by the finally block.
                ELException.ClearThreadCulture();
                return result;
            }
        }
    }
}
