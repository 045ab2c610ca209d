/*
 * Compiles a set of scripts concurrently in dependency order and returns, at once, one task per
 * input script that later completes with that script's compile result. A background task asks the
 * dependent graph for a build order. It then walks that order, chaining each pioneer script's
 * compile after the tasks of its used functions scheduled earlier, while non-pioneer scripts wait
 * on their shared CompileStatusSource and copy its outcome. A process-wide in-flight counter,
 * compared with MaxConcurrency, pauses the walk when too many compiles are running. Each compile
 * reports to both the caller's completion source and the script's CompileStatusSource, then clears
 * its compile status and completes its work stage.
 */
using BrideVo.Common;
using BrideVo.Common.Script;
using BrideVo.Compile;
using BrideVo.Script;
using BrideVo.Script.Property;
using BrideVo.Script.Property.Extra;
using BrideVo.Xml;
using CalteTor;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using XSLynxCompile;
using BrideVo.Common.Data;


namespace XSLynxDependentGraphParse
{
    public static class DependentGraphParserExtension
    {
        /// <summary>
        /// Returns before any compiling happens, so callers await the dictionary entries rather
        /// than this call. Scripts added by the build order but absent from scripts are compiled
        /// too but get no entry. If ctoken is cancelled or scheduling fails, every entry still
        /// pending ends as cancelled or faulted.
        /// </summary>
        public static IDictionary<ScriptDoc, System.Threading.Tasks.Task<object>> ParallelCompileAsync(
            this DependentGraphParser graph, GlobalConfig config, IEnumerable<ScriptDoc> scripts, IStorage storage,
            IFunctionTracker tracker, string working_directory,
            CancellationToken ctoken, bool skip_ordered = false, bool dry_run = false, bool analysis_mode = false, bool is_debug_mode = false, bool beautify_code = false)
        {
            if(!scripts.Any())
            {
                throw new ArgumentException("腳本集合不可為空集合。", nameof(scripts));
            }


            // Keyed by ScriptDoc, so duplicate entries in scripts make ToDictionary throw.
            var tasks = scripts.ToDictionary(s => s, s => new System.Threading.Tasks.TaskCompletionSource<object>());
            if (!tasks.Any())
            {
                return tasks.ToDictionary(k => k.Key, v => v.Value.Task);
            }

            // Not awaited: the scheduling loop runs on the thread pool after this method has
            // returned.
            System.Threading.Tasks.Task.Run(async () =>
            {
                try
                {
                    ctoken.ThrowIfCancellationRequested();
                    IEnumerable<ScriptDoc> sorted = scripts;
                    if (!skip_ordered)
                    {
                        // Set on the graph before ordering so that it applies to the
                        // GetBuildOrderAsync call below.
                        graph.AnalysisMode = analysis_mode;
                        sorted = await graph.GetBuildOrderAsync(scripts, tracker, ctoken, false, true).ConfigureAwait(false);
                        ctoken.ThrowIfCancellationRequested();
                        // Union keeps the build order and appends input scripts it lacks, without
                        // duplicates: order [B, A] with scripts [A, C] gives [B, A, C].
                        sorted = sorted.Union(scripts);
                    }
                    // Registers a compile status for every ordered script before anything is
                    // scheduled; each compile's finally block removes its own through
                    // EradicateCompileStatus.
                    config.EstablishCompileStatus(sorted);

                    // Holds the task of each script already visited, so a script can only wait on
                    // dependencies that come earlier in sorted.
                    Dictionary<ScriptDoc, System.Threading.Tasks.Task<object>> task_map = new Dictionary<ScriptDoc, System.Threading.Tasks.Task<object>>();

                    foreach (var s in sorted)
                    {
                        ctoken.ThrowIfCancellationRequested();
                        System.Threading.Tasks.Task<object> task = null;

                        if (s.Pioneer)
                        {
                            // Used as a continuation body; its argument is the finished dependency
                            // wait and is never read.
                            var compile_task = new Func<System.Threading.Tasks.Task<object[]>, System.Threading.Tasks.Task<object>>(async(System.Threading.Tasks.Task<object[]> prev) => 
                            {
                                try
                                {
                                    var stage = await
                                        config.CreateWorkStageAsync(working_directory).ConfigureAwait(false);
                                    ctoken.ThrowIfCancellationRequested();
                                    // Counted only once the work stage exists, so the throttle
                                    // measures compiles actually under way.
                                    Interlocked.Increment(ref s_flying);

                                    ScriptCompiler compiler = new ScriptCompiler(stage);
                                    var r = await ((System.Threading.Tasks.Task<object>) compiler.CompileScriptAsync(new CompileRequest()
                                    {
                                        DryRun = dry_run,
                                        Lang = "TW",
                                        Script = s,
                                        Storage = storage,
                                        Tracker = tracker,
                                        WorkStage = stage,
                                        IsDebugMode = is_debug_mode,
                                        IsNeedBeautify = beautify_code
                                    })).ConfigureAwait(false);

                                    

                                    // A result counts as success when its dictionary has no Failed
                                    // key; only then can a function script get a value-function
                                    // companion.
                                    if (!(r as IDictionary<string, object>).ContainsKey("Failed"))
                                    {
                                        if (s.Scripttype == (int)ScriptType.Function)
                                        {
                                            if (s.ToValueFunction() is ScriptDoc vfunc)
                                            {
                                                // The companion carries the original's ID as
                                                // PrototypeID; after it compiles, the original gets
                                                // the companion's ID as VFID and is saved back to
                                                // storage.
                                                vfunc.Extra.Set(new PrototypeID() { val = s.ID });
                                                // The companion compiles against a SQLite storage in
                                                // the stage's working directory, not the storage
                                                // passed in.
                                                await ((System.Threading.Tasks.Task<object>)compiler.CompileScriptAsync(new CompileRequest()
                                                {
                                                    DryRun = dry_run,
                                                    Lang = "TW",
                                                    Script = vfunc,
                                                    Storage = new CalteTor.StorageSqlite() { WorkingDirectory = stage.WorkingDirectory },
                                                    Tracker = tracker,
                                                    WorkStage = stage,
                                                    AnalysisMode = analysis_mode,
                                                    IsNeedBeautify = beautify_code
                                                })).ConfigureAwait(false);

                                                s.Extra.Set(new VFID() { val = vfunc.ID });
                                                await storage.UpdateScriptsAsync(s).ConfigureAwait(false);
                                            }
                                        }
                                    }


                                    // sorted can hold scripts that the build order brought in and
                                    // that have no entry in tasks.
                                    if (tasks.ContainsKey(s))
                                    {
                                        tasks[s].TrySetResult(r);
                                    }

                                    // Completes the shared source that non-pioneer scripts are
                                    // waiting on.
                                    s.CompileStatusSource.Tcs.SetResult(r);

                                    return r;
                                }
                                catch (System.AggregateException ex)
                                {
                                    // Flatten unwraps nested aggregates so a real exception, not a
                                    // wrapper, reaches both completion sources.
                                    var e = ex.Flatten().InnerException;

                                    if (tasks.ContainsKey(s))
                                    {
                                        tasks[s].TrySetException(e);
                                    }
                                    s.CompileStatusSource.Tcs.SetException(e);
                                    throw;
                                }
                                catch (Exception ex)
                                {
                                    // Strips one level of wrapping; an exception with no inner one
                                    // is passed on as is.
                                    var e = ex.InnerException ?? ex;
                                    if (tasks.ContainsKey(s))
                                    {
                                        tasks[s].TrySetException(e);
                                    }
                                    s.CompileStatusSource.Tcs.SetException(e);
                                    throw;
                                }
                                finally
                                {
                                    // Clean-up errors are logged instead of thrown, so they cannot
                                    // replace the compile's result or exception, and the counter
                                    // is decremented in any case.
                                    try
                                    {
                                        config.EradicateCompileStatus(s);
                                        config.CompleteWorkStage();
                                        GlobalConfig.Logger.Information($"{s} 編譯結束階段完成。");
                                    }
                                    catch(Exception ex)
                                    {
                                        GlobalConfig.Logger.Error($"{s} 編譯結束階段錯誤。 {ex}");
                                    }
                                    finally
                                    {
                                        Interlocked.Decrement(ref s_flying);
                                    }
                                }
                            });


                            // Only used functions already in task_map count; any not yet scheduled
                            // are not waited for. The query is lazy, so Any and WhenAll each
                            // enumerate it.
                            var utask = s.UsedFunctions.Where(f => task_map.ContainsKey(f)).Select(f => task_map[f]);
                            if (utask.Any())
                            {
                                // WhenAll finishes once every dependency finishes, in any state,
                                // and the default ContinueWith then runs compile_task. The
                                // task-of-task result is unwrapped by blocking on
                                // prev.Result.Result, which rethrows a compile failure inside an
                                // AggregateException.
                                task = System.Threading.Tasks.Task.WhenAll(utask).ContinueWith(compile_task)
                                    .ContinueWith(prev => prev.Result.Result);
                            }
                            else
                            {
                                // No scheduled dependencies: the compile starts at once and blocks
                                // a pool thread until it ends.
                                task = System.Threading.Tasks.Task.Run(() => compile_task(null).Result);
                            }

                            

                        }
                        else
                        {
                            // Runs when the shared status source completes. It copies the status
                            // fields from the script that source tracks, then passes that source's
                            // result or exception to this script's entry.
                            task = s.CompileStatusSource.Tcs.Task.ContinueWith(async prev =>
                            {
                                try
                                {
                                    var cs = s.CompileStatusSource.Script;
                                    s.CompileStatus = cs.CompileStatus;
                                    s.CompileMsg = cs.CompileMsg;
                                    s.CreateTime = cs.CreateTime;
                                    s.UpdateTime = cs.UpdateTime;
                                    s.LastCompileOKTime = cs.LastCompileOKTime;
                                    s.LastCompileTime = cs.LastCompileTime;

                                    // prev has already finished, and awaiting it rethrows its
                                    // exception directly instead of as an AggregateException.
                                    var r = await prev;
                                    tasks[s].SetResult(r);
                                    return r;
                                }
                                catch(System.AggregateException ex)
                                {
                                    var e = ex.Flatten().InnerException;
                                    tasks[s].SetException(e);
                                    throw;
                                }
                                catch(Exception ex)
                                {
                                    tasks[s].SetException(ex);
                                    throw;
                                }
                            }).ContinueWith(prev => prev.Result.Result);
                        }

                        if(task != null)
                        {
                            task_map.Add(s, task);
                        }

                        // With 8 processors MaxConcurrency is 16, so once 16 compiles are running,
                        // scheduling pauses until one ends. After five minutes the wait gives up,
                        // logs, and the loop continues anyway.
                        if(System.Threading.Interlocked.Read(ref s_flying) >= MaxConcurrency)
                        {
                            if(!System.Threading.SpinWait.SpinUntil(() => System.Threading.Interlocked.Read(ref s_flying) < MaxConcurrency, TimeSpan.FromMinutes(5)))
                            {
                                GlobalConfig.Logger.Information($"{s}, SpinWait 超時, s_flying:{s_flying}");
                            }
                        }
                    }

                }
                catch (OperationCanceledException)
                {
                    // TrySetCanceled leaves finished entries as they are; only pending ones become
                    // cancelled.
                    foreach(var t in tasks.Values)
                    {
                        t.TrySetCanceled();
                    }
                    return;
                }
                catch(Exception ex)
                {
                    // Only errors from ordering or scheduling land here; failures inside compile
                    // tasks go through their own completion sources.
                    foreach(var t in tasks.Values)
                    {
                        t.TrySetException(ex);
                    }
                    return;
                }
            });



            return tasks.ToDictionary(k => k.Key, v => v.Value.Task);
        }


        /// <summary>
        /// Static, so in-flight compiles are counted across all concurrent calls in the process.
        /// </summary>
        private static long s_flying = 0;

        /// <summary>
        /// Read on every pass of the scheduling loop, so a change takes effect in a run already
        /// under way.
        /// </summary>
        public static int MaxConcurrency { get; set; } = Environment.ProcessorCount * 2;


    }
}
