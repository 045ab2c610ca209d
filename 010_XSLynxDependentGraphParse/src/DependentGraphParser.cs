/*
 * Orders scripts so that each one's callees come before it. It walks the call graph depth first
 * from every source script and appends a script to a shared parsed list only after its callees
 * have been visited. A script whose parse tree is already set is only walked. A Succeeded script
 * gets its callees looked up in the tracker from its preset and user function lists, and any other
 * script is parsed with ELParserImp, with the result stored as its ParsingTree so later visits
 * skip parsing. GetDependentScript reuses the sync walk, then flattens the callee tree into a map
 * of script IDs to whether they still need compiling.
 */
using Antlr;
using BrideVo.Common;
using BrideVo.Common.Script;
using BrideVo.Script;
using static BrideVo.Util.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using XQScriptParser;

namespace XSLynxDependentGraphParse
{
    /// <summary>
    /// Holds the parser settings that every ELParserImp created here copies before parsing.
    /// </summary>
    public class DependentGraphParser : IDependentGraph
    {
        /// <summary>
        /// Supplies the user ID for user function lookups and the IsBelongTo ownership test that
        /// limits which callees are walked unless include_all_users is set.
        /// </summary>
        internal GlobalConfig Config { get; set; }
        /// <summary>
        /// Passed to each parser created here through SetAnalysisMode before it parses.
        /// </summary>
        public bool AnalysisMode { get; set; }
        /// <summary>
        /// Copied into a new list for each parser; with the empty default a parser gets an empty
        /// priority list, while a null value reaches it as null.
        /// </summary>
        public IEnumerable<FieldType> FieldPriority { get; set; } = Enumerable.Empty<FieldType>();

        public DependentGraphParser(GlobalConfig config)
        {
            Config = config;
        }

        /// <summary>
        /// Returns scripts in build order: with A calling B and B calling C, parsed ends as C, B,
        /// A, because each script is appended in its own visit's finally after its callees.
        /// include_all_users also walks callees not owned by Config; when include_all_function is
        /// false, a caller's direct callees are added without being parsed or walked.
        /// </summary>
        public IList<ScriptDoc> GetBuildOrder(IEnumerable<ScriptDoc> source, IFunctionTracker tracker, CancellationToken ctoken, bool include_all_users = false, bool include_all_function = true)
        {
            List<ScriptDoc> parsed = new();
            using (new TimeMeasureLogger(source.FirstOrDefault(), "GetBuildOrder"))
            {
                var scripts = source;
                // Only function and value function scripts are registered with the tracker before parsing,
                // so lookups made while resolving callees can find them.
                tracker.Add(scripts.Where(x => x.Scripttype.Is(ScriptType.Function, ScriptType.ValueFunction)));
                ctoken.ThrowIfCancellationRequested();
                // The Where is lazy, so parsed.Contains is checked as each source is reached, and
                // a source already appended while walking an earlier one is skipped.
                foreach (var x in scripts.Where(f => !parsed.Contains(f)))
                {
                    ParseUsedFunctions(tracker, x, parsed, ctoken, include_all_users, include_all_function);
                }
            }

            return parsed;
        }

        /// <summary>
        /// Same ordering as GetBuildOrder, but each walk is awaited before the next starts, so
        /// sources are still visited one at a time.
        /// </summary>
        public async Task<IList<ScriptDoc>> GetBuildOrderAsync(IEnumerable<ScriptDoc> source, IFunctionTracker tracker, CancellationToken ctoken, bool include_all_users, bool include_all_function)
        {
            List<ScriptDoc> parsed = new();
            using (new TimeMeasureLogger(source.FirstOrDefault(), "GetBuildOrderAsync"))
            {
                var scripts = source;
                tracker.Add(scripts.Where(x => x.Scripttype.Is(ScriptType.Function, ScriptType.ValueFunction)));
                ctoken.ThrowIfCancellationRequested();
                try
                {
                    foreach (var x in scripts.Where(f => !parsed.Contains(f)))
                    {
                        await ParseUsedFunctionsAsync(tracker, x, parsed, ctoken, include_all_users, include_all_function);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure that escapes a walk, including cancellation and the
                    // cyclic-reference error, is logged with the first source script and rethrown
                    // unchanged.
                    GlobalConfig.Logger.Information($"{0,10}ms {scripts.First()} GetBuildOrderAsync ex:{ex.Message}");
                    throw;
                }
            }

            return parsed;
        }

        /// <summary>
        /// Fills caller's UsedFunctions, walks its callees and appends caller to parsed in the
        /// outer finally even when the visit throws, so a failing script still lands after
        /// whichever callees were visited.
        /// </summary>
        private async Task ParseUsedFunctionsAsync(IFunctionTracker tracker, ScriptDoc caller, List<ScriptDoc> parsed, CancellationToken ctoken, bool include_all_users, bool include_all_function)
        {
            ctoken.ThrowIfCancellationRequested();
            try
            {
                // A non-null ParsingTree means this script was handled before; only its known
                // callees are walked, and no cycle check runs on this branch.
                if (caller.ParsingTree != null)
                {
                    foreach (ScriptDoc f in caller.UsedFunctions
                        .Where(f => !parsed.Contains(f) && (include_all_users || f.IsBelongTo(Config))))
                    {
                        await ParseUsedFunctionsAsync(tracker, f, parsed, ctoken, include_all_users, include_all_function);
                    }
                    return;
                }

                // A Succeeded script is not parsed here; its callees come from the recorded preset
                // and user function names.
                if (caller.Succeeded)
                {
                    // Each lookup blocks on the tracker's async call; a name the tracker cannot
                    // find is logged and yields null, which the filter below drops.
                    IEnumerable<ScriptDoc> PresetFuncs = caller.PresetFunctionList.Select(f =>
                    {
                        Func<ScriptDoc> func = () =>
                        {
                            var x = tracker.GetFuncAsync(f.Namespace, f.Name).ConfigureAwait(false).GetAwaiter().GetResult();
                            if (x == null)
                            {
                                GlobalConfig.Logger.Error("Cannot find script \"{Callee}\" when parsing \"{Caller}\"", f.Namespace + "." + f.Name, caller);
                            }

                            return x;
                        };
                        return func();
                    }
                    );

                    // User functions are looked up under Config.UserID, so a name i is resolved as
                    // UserID.i.
                    IEnumerable<ScriptDoc> UserFuncs = caller.UserFunctionList.Select(i =>
                    {
                        Func<ScriptDoc> func = () =>
                        {
                            var x = tracker.GetFuncAsync(Config.UserID, i).ConfigureAwait(false).GetAwaiter().GetResult();
                            if (x == null)
                            {
                                GlobalConfig.Logger.Error("Cannot find script \"{Callee}\" when parsing \"{Caller}\"", Config.UserID + "." + i, caller);
                            }

                            return x;
                        };
                        return func();
                    }
                    );

                    // funcs is lazy: the cycle loop and the spread below each run every lookup
                    // again, so a missing callee is logged once per pass.
                    IEnumerable<ScriptDoc> funcs = PresetFuncs.Concat(UserFuncs).Where(i => i != null);
                    foreach (ScriptDoc x in funcs)
                    {
                        // A resolved callee that leads back to caller stops the whole build with
                        // E1079 before UsedFunctions is set.
                        if (caller.IsCyclicReferenced(x))
                        {
                            GlobalConfig.Logger.Information($"{0,10}ms {caller} 出現循環參照");
                            throw new ELException("E1079", new ELNodeInfo(0, 0, ""), [x.Name, caller.Name]);
                        }
                    }

                    caller.UsedFunctions = [.. funcs];
                }
                else
                {
                    // The completion source becomes the script's ParsingTree in the finally
                    // whether the parse succeeds or fails, so later visits take the branch at the
                    // top instead of parsing again.
                    TaskCompletionSource<IELTree> tcs = new();
                    try
                    {
                        var parser = new ELParserImp(tracker, Config)
                        {
                            SolveDependency = true,
                            FieldPriority = FieldPriority?.ToList()
                        };
                        parser.SetAnalysisMode(AnalysisMode);

                        // A faulted parse rethrows its first inner exception, which await then
                        // raises as is; a parse cancelled before it starts makes t.Result throw an
                        // AggregateException, which lands in the catch below.
                        await Task.Run(() => parser.Parse(caller), ctoken).ContinueWith(t =>
                        {
                            if (t.IsFaulted)
                            {
                                throw t.Exception.InnerException;
                            }
                            tcs.SetResult(t.Result);
                        });
                    }
                    catch (AggregateException ae)
                    {
                        // Faults the completion source with the aggregate if an ELException is
                        // found anywhere inside it; once that is set, TrySetCanceled below returns
                        // false.
                        HandleAggregateException(ae, tcs);
                        // A parse cancelled before it ran holds no ELException: its task ends
                        // cancelled and the cancellation ends the build order.
                        if (ctoken.IsCancellationRequested && tcs.TrySetCanceled())
                        {
                            ctoken.ThrowIfCancellationRequested();
                        }
                    }
                    catch (Exception ex)
                    {
                        // After a parse error the walk still goes on to whatever UsedFunctions
                        // caller holds, while any other failure returns at once; either way the
                        // finally records the faulted task.
                        if (ex is ELException)
                        {
                            GlobalConfig.Logger.Error($"ParseUsedFunctions Error Parse ex:{ex}");

                            tcs.SetException(ex);
                        }
                        else
                        {
                            GlobalConfig.Logger.Error($"ParseUsedFunctions Error ex:{ex}");
                            tcs.SetException(ex);
                            return;
                        }
                    }
                    finally
                    {
                        if (caller.ParsingTree == null)
                        {
                            caller.ParsingTree = tcs.Task;
                        }
                    }
                }

                // Callees already in parsed are skipped, so a shared callee is visited once: with
                // A and B both calling C, C is appended only on A's walk.
                foreach (ScriptDoc f in caller.UsedFunctions
                    .Where(f => !parsed.Contains(f) && (include_all_users || f.IsBelongTo(Config))))
                {
                    // Checks callees found by the parser, which the Succeeded branch's earlier
                    // check does not cover.
                    if (caller.IsCyclicReferenced(f))
                    {
                        throw new ELException("E1079", new ELNodeInfo(0, 0, ""), [f.Name, caller.Name]);
                    }
                    // Without include_all_function a direct callee is appended as is, ahead of
                    // caller, and its own callees are not looked at; deeper visits always pass
                    // true.
                    if (include_all_function)
                    {
                        await ParseUsedFunctionsAsync(tracker, f, parsed, ctoken, include_all_users, true);
                    }
                    else
                    {
                        parsed.Add(f);
                    }
                }
            }
            catch (ELException ex)
            {
                // Only E1079 escapes a visit. Any other ELException ends this visit quietly, with
                // caller still appended by the finally and the rest of the build going on.
                if (ex.ErrorCode == "E1079")
                {
                    GlobalConfig.Logger.Information($"{0}ms {caller} {ex.Message}");
                    throw;
                }
                else
                {
                    return;
                }
            }
            finally
            {
                parsed.Add(caller);
            }
        }

        /// <summary>
        /// Searches nested aggregates depth first. It faults tcs with the aggregate of the level
        /// where an inner exception's innermost cause is an ELException; other causes leave tcs
        /// untouched.
        /// </summary>
        private void HandleAggregateException(AggregateException ae, TaskCompletionSource<IELTree> tcs)
        {
            foreach (var exception in ae.InnerExceptions)
            {
                if (exception is AggregateException aggregateException)
                {
                    HandleAggregateException(aggregateException, tcs);
                }
                else
                {
                    var rootCause = GetInnermostException(exception);
                    if (rootCause is ELException elException)
                    {
                        GlobalConfig.Logger.Error($"ParseUsedFunctions Error ex:{elException}");
                        tcs.SetException(ae);
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Follows InnerException links to the last one; an exception with no inner exception is
        /// returned itself.
        /// </summary>
        private Exception GetInnermostException(Exception ex)
        {
            while (ex.InnerException != null)
            {
                ex = ex.InnerException;
            }
            return ex;
        }
        /// <summary>
        /// Walks the callees of script that Config owns using a fresh tracker. It then maps each
        /// reachable callee ID to true when that callee is not yet Compiled; script itself is never
        /// a key.
        /// </summary>
        public Dictionary<string, bool> GetDependentScript(ScriptDoc script)
        {
            using (new TimeMeasureLogger(script, "GetDependentScript"))
            {
                IFunctionTracker tracker = new XSLynxCompile.FunctionTracker(Config);
                ELParserImp parser = new(tracker, Config);
                var parsed = new List<ScriptDoc>();
                ParseUsedFunctions(tracker, script, parsed, CancellationToken.None, false, true);
                var mapFunc = new Dictionary<string, bool>();
                Traverse(ref mapFunc, script);
                return mapFunc;
            }
        }

        /// <summary>
        /// Post-order walk in which a callee's own callees are keyed first, and an ID already
        /// present keeps its first value. There is no visited set, so UsedFunctions must hold no
        /// cycle here, and a script reached along several paths is walked each time.
        /// </summary>
        protected void Traverse(ref Dictionary<string, bool> mapFunc, ScriptDoc script)
        {
            foreach (ScriptDoc usedScript in script.UsedFunctions)
            {
                Traverse(ref mapFunc, usedScript);
                if (!mapFunc.ContainsKey(usedScript.ID))
                {
                    mapFunc.Add(usedScript.ID, !usedScript.Compiled);
                }
            }
        }

        /// <summary>
        /// Synchronous version of the async visit: the parse runs on the calling thread, and
        /// ELExceptions are caught only around the parse. Errors from lookups and cycle checks,
        /// E1079 included, reach GetBuildOrder's caller after caller is appended.
        /// </summary>
        protected void ParseUsedFunctions(IFunctionTracker tracker, ScriptDoc caller, List<ScriptDoc> parsed, CancellationToken ctoken, bool include_all_users, bool include_all_function)
        {
            ctoken.ThrowIfCancellationRequested();
            try
            {
                if (caller.ParsingTree != null)
                {
                    foreach (ScriptDoc f in caller.UsedFunctions
                        .Where(f => !parsed.Contains(f) && (include_all_users || f.IsBelongTo(Config))))
                    {
                        ParseUsedFunctions(tracker, f, parsed, ctoken, include_all_users, include_all_function);
                    }
                    return;
                }

                if (caller.Succeeded)
                {
                    GlobalConfig.Logger.Information($"{caller} 腳本乾淨");
                    IEnumerable<ScriptDoc> PresetFuncs = caller.PresetFunctionList.Select(i =>
                    {
                        Func<ScriptDoc> func = () =>
                        {
                            var x = tracker.GetFuncAsync(i.Namespace, i.Name).ConfigureAwait(false).GetAwaiter().GetResult();
                            if (x == null)
                            {
                                GlobalConfig.Logger.Error("Cannot find script \"{Callee}\" when parsing \"{Caller}\"", i.Namespace + "." + i.Name, caller);
                            }
                            return x;
                        };
                        return func();
                    }
                    );
                    IEnumerable<ScriptDoc> UserFuncs = caller.UserFunctionList.Select(i =>
                    {
                        Func<ScriptDoc> func = () =>
                        {
                            var x = tracker.GetFuncAsync(Config.UserID, i).ConfigureAwait(false).GetAwaiter().GetResult();
                            if (x == null)
                            {
                                GlobalConfig.Logger.Error("Cannot find script \"{Callee}\" when parsing \"{Caller}\"", Config.UserID + "." + i, caller);
                            }
                            return x;
                        };
                        return func();
                    }
                    );
                    IEnumerable<ScriptDoc> funcs = PresetFuncs.Concat(UserFuncs).Where(i => i != null);
                    foreach (ScriptDoc f in funcs)
                    {
                        if (caller.IsCyclicReferenced(f))
                        {
                            GlobalConfig.Logger.Information($"{caller} 出現循環參照");
                            throw new ELException("E1079", new ELNodeInfo(0, 0, ""), [f.Name, caller.Name]);
                        }
                    }

                    caller.UsedFunctions = [.. funcs];
                }
                else
                {
                    TaskCompletionSource<IELTree> tcs = new();
                    try
                    {
                        ELParserImp parser = new(tracker, Config)
                        {
                            SolveDependency = true,
                            FieldPriority = FieldPriority?.ToList()
                        };
                        parser.SetAnalysisMode(AnalysisMode);
                        // The parse result completes the task at once, so the ParsingTree stored
                        // below is already finished.
                        tcs.SetResult(parser.Parse(caller));
                    }
                    catch (Exception ex)
                    {
                        if (ex is ELException)
                        {
                            GlobalConfig.Logger.Error($"ParseUsedFunctions Error Parse ex:{ex}");
                            tcs.SetException(ex);
                        }
                        else
                        {
                            GlobalConfig.Logger.Error($"ParseUsedFunctions Error ex:{ex}");
                            tcs.SetException(ex);
                            // A non-ELException failure skips the callee walk; the finally still
                            // stores the faulted task, and the outer finally appends caller.
                            return;
                        }
                    }
                    finally
                    {
                        if (caller.ParsingTree == null)
                        {
                            caller.ParsingTree = tcs.Task;
                        }
                    }
                }

                foreach (ScriptDoc f in caller.UsedFunctions
                    .Where(f => !parsed.Contains(f) && (include_all_users || f.IsBelongTo(Config))))
                {
                    // As on the async path: a callee that leads back here is a cycle (walking it
                    // would not end).
                    if (caller.IsCyclicReferenced(f))
                    {
                        // This walk reports a cycle as CyclicException, not the E1079 ELException
                        // that the Succeeded branch throws.
                        throw new CyclicException(f.Name, caller.Name);
                    }
                    if (include_all_function)
                    {
                        ParseUsedFunctions(tracker, f, parsed, ctoken, include_all_users, true);
                    }
                    else
                    {
                        parsed.Add(f);
                    }
                }
            }
            finally
            {
                parsed.Add(caller);
            }
        }
    }

    /// <summary>
    /// Carries both script names in its message; the sync walk throws it when a callee leads back
    /// to its caller.
    /// </summary>
    internal class CyclicException : Exception
    {
        public CyclicException(string callee, string caller)
            : base($"circular reference in \"{callee}\" and \"{caller}\"")
        { }
    }
}
