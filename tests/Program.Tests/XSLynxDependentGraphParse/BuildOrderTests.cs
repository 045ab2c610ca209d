/*
 * Runs DependentGraphParser against throwaway apps to check build ordering, cycle detection,
 * parallel compiling and cancellation. Each test body runs through CompileDomain.Run and gets a
 * config for a fresh random app id with user U1. It builds scripts with
 * ScriptCompilerTests.NewScript and a FunctionTracker over a StorageSqlite store, then calls
 * GetBuildOrder or ParallelCompileAsync on the parser. The compile tests first take a build order,
 * then hand it and a work stage directory to ParallelCompileAsync and wait on the per-script tasks
 * it returns. HeldStorage wraps a store so that one compile can be stalled inside a query while
 * the test cancels around it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using BrideVo.Common;
using BrideVo.Common.Data;
using BrideVo.Common.Script;
using BrideVo.Script;
using CalteTor;
using Program.Tests.XSLynxCompile;
using XSLynxCompile;
using XSLynxDependentGraphParse;
using Xunit;

namespace Program.Tests.XSLynxDependentGraphParse
{
    // The order 033 compiles a user's scripts in: DependentGraphParser.GetBuildOrder puts each
    // function after the functions it calls.
    public class BuildOrderTests
    {
        /// <summary>
        /// Each fact only hands a static body to CompileDomain.Run, which runs it; the asserts live
        /// in the body.
        /// </summary>
        [Fact]
        public void CalledFunctionsComeBeforeTheirCallers() => CompileDomain.Run(CalledFunctionsFirstIn);

        private static void CalledFunctionsFirstIn()
        {
            // A fresh app id per run, "G" plus the first 8 hex digits of a new GUID, keeps this
            // test's config and scripts apart from those of other runs.
            string app = "G" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var config = GlobalConfig.GetConfigAsync(app, "U1").Result;
            // Top calls Middle and Middle calls Bottom, so the only order with callees first is
            // Bottom, Middle, Top. The scripts go in reversed, so returning the input order
            // unchanged fails the assert.
            ScriptDoc top = ScriptCompilerTests.NewScript(config.AppID, config.UserID, ScriptType.Function, "Top", "RetVal = Middle + 1;\n");
            ScriptDoc middle = ScriptCompilerTests.NewScript(config.AppID, config.UserID, ScriptType.Function, "Middle", "RetVal = Bottom * 2;\n");
            ScriptDoc bottom = ScriptCompilerTests.NewScript(config.AppID, config.UserID, ScriptType.Function, "Bottom", "RetVal = 2;\n");
            var tracker = new FunctionTracker(config) { Storage = new StorageSqlite() };

            var order = new DependentGraphParser(config).GetBuildOrder(new[] { top, middle, bottom }, tracker, CancellationToken.None);

            Assert.Equal(new[] { "Bottom", "Middle", "Top" }, order.Select(s => s.Name));
            // GetBuildOrder also fills each script's UsedFunctions with its direct callees: Top
            // lists Middle only, not Bottom, which it reaches through Middle.
            Assert.Equal(new[] { "Middle" }, top.UsedFunctions.Select(s => s.Name));
        }

        [Fact]
        public void FunctionsCallingEachOtherAreACycle() => CompileDomain.Run(CycleIn);

        private static void CycleIn()
        {
            string app = "G" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var config = GlobalConfig.GetConfigAsync(app, "U1").Result;
            // Ping calls Pong and Pong calls Ping, so no order can put both after their callees.
            ScriptDoc ping = ScriptCompilerTests.NewScript(config.AppID, config.UserID, ScriptType.Function, "Ping", "RetVal = Pong + 1;\n");
            ScriptDoc pong = ScriptCompilerTests.NewScript(config.AppID, config.UserID, ScriptType.Function, "Pong", "RetVal = Ping - 1;\n");
            var tracker = new FunctionTracker(config) { Storage = new StorageSqlite() };

            // Record.Exception returns whatever GetBuildOrder throws, or null. The check then
            // compares only the type's name, so any exception type named CyclicException passes.
            Exception ex = Record.Exception(() => new DependentGraphParser(config).GetBuildOrder(new[] { ping, pong }, tracker, CancellationToken.None));

            Assert.NotNull(ex);
            Assert.Equal("CyclicException", ex.GetType().Name);
        }
    
        // What 033's compile window does for -appid X -userid Y (TinyWindowViewModel.CompileAllAsync
        // without the window): the user's stored scripts in build order, compiled in parallel; its
        // all-users window (XSUserModel.CompileAsync) passes the build order as already ordered.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void UsersScriptsAreCompiledInParallelInBuildOrder(bool skipOrdered) => CompileDomain.Run(skipOrdered ? (Action)ParallelCompileOrderedIn : ParallelCompileIn);

        /// <summary>
        /// These are parameterless wrappers because CompileDomain.Run takes an Action; the theory
        /// picks one by skipOrdered.
        /// </summary>
        private static void ParallelCompileOrderedIn() => ParallelCompile(true);

        private static void ParallelCompileIn() => ParallelCompile(false);

        private static void ParallelCompile(bool skipOrdered)
        {
            // The same upper-cased id goes to GetConfigAsync, NewScript and both queries, so the
            // queried scripts are the ones inserted here.
            string app = "G" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
            var config = GlobalConfig.GetConfigAsync(app, "U1").Result;
            var storage = new StorageSqlite();
            // An indicator and an auto-trade script that call no user function are inserted and
            // then read back. The compile works on the stored copies, not on the objects built
            // here.
            storage.InsertScriptsAsync(new[]
            {
                ScriptCompilerTests.NewScript(app, "U1", ScriptType.Indicator, "Range", "plot1(High - Low, \"range\");\n"),
                ScriptCompilerTests.NewScript(app, "U1", ScriptType.AutoTrade, "Breakout", "if Close > High[1] then RetVal = 1;\n"),
            }).Wait();
            // The query is a sequence of anonymous objects, one per script type, each for this app
            // and user U1.
            var scripts = storage.QueryScriptsAsync(new[] { ScriptType.Indicator, ScriptType.AutoTrade }.Select(t => new { AppId = app, UserId = "U1", Type = t })).Result;
            var tracker = new FunctionTracker(config) { Storage = storage };
            var parser = new DependentGraphParser(config);
            // The work stage supplies the directory the compile writes into; the File.Exists
            // checks below look there through EvalOutputPath.
            WorkItem stage = config.CreateWorkStageAsync().Result;

            var ordered = parser.GetBuildOrder(scripts, tracker, CancellationToken.None).ToList();
            // ParallelCompileAsync returns one task per script, keyed by its ScriptDoc.
            // skipOrdered is the flag under test, and both values must give the same results.
            IDictionary<ScriptDoc, System.Threading.Tasks.Task<object>> tasks = parser.ParallelCompileAsync(config, ordered, storage, tracker, stage.WorkingDirectory, CancellationToken.None, skipOrdered);
            System.Threading.Tasks.Task.WaitAll(tasks.Values.ToArray());

            // Each result is a string-keyed dictionary in which a "Failed" key marks a failed
            // compile. Joining the dictionary into the message shows its contents when the assert
            // fails.
            Assert.Equal(2, tasks.Count);
            foreach (var task in tasks)
            {
                var result = (IDictionary<string, object>)task.Value.Result;
                Assert.False(result.ContainsKey("Failed"), string.Join(", ", result));
                Assert.True(File.Exists(task.Key.EvalOutputPath(stage)));
            }
            // Querying again checks that the compile also wrote CompileStatus.OK back to the store
            // for every script.
            Assert.All(storage.QueryScriptsAsync(new[] { ScriptType.Indicator, ScriptType.AutoTrade }.Select(t => new { AppId = app, UserId = "U1", Type = t })).Result,
                s => Assert.Equal(CompileStatus.OK, s.CompileStatus));
        }
        // A compile started with a token that is already cancelled ends every script's task
        // cancelled instead of leaving it pending.
        [Fact]
        public void CompileStartedWithACancelledTokenEndsCancelled() => CompileDomain.Run(AlreadyCancelledIn);

        private static void AlreadyCancelledIn()
        {
            string app = "G" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
            var config = GlobalConfig.GetConfigAsync(app, "U1").Result;
            var storage = new StorageSqlite();
            ScriptDoc script = ScriptCompilerTests.NewScript(app, "U1", ScriptType.Indicator, "Range", "plot1(High - Low);\n");
            var tracker = new FunctionTracker(config) { Storage = storage };

            // new CancellationToken(true) is cancelled before the call, and the lone script goes
            // in as already ordered, without GetBuildOrder.
            var tasks = new DependentGraphParser(config).ParallelCompileAsync(config, new[] { script }, storage, tracker,
                config.CreateWorkStageAsync().Result.WorkingDirectory, new CancellationToken(true), true);

            // EndWithin gives up after two minutes, so a task left pending fails the assert
            // instead of hanging the run. Each task must then be Canceled, not faulted or
            // completed.
            Assert.True(EndWithin(tasks.Values), "the compile tasks did not end");
            Assert.All(tasks.Values, t => Assert.True(t.IsCanceled));
        }

        // Cancelling while a called function still compiles (every script already queued): the
        // caller's task, and that of a second compile of the same script waiting on the first, end.
        [Fact]
        public void CancelWhileAFunctionCompilesEndsTheCallerAndItsSharedCompile() => CompileDomain.Run(CancelWhileAFunctionCompilesIn);

        private static void CancelWhileAFunctionCompilesIn()
        {
            string app = "G" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
            var config = GlobalConfig.GetConfigAsync(app, "U1").Result;
            var storage = new StorageSqlite();
            // The indicator plots Gap, a user function, so the function must compile before the
            // indicator.
            ScriptDoc function = ScriptCompilerTests.NewScript(app, "U1", ScriptType.Function, "Gap", "Gap = Close - Open;\n");
            ScriptDoc indicator = ScriptCompilerTests.NewScript(app, "U1", ScriptType.Indicator, "UseGap", "plot1(Gap);\n");
            var tracker = new FunctionTracker(config) { Storage = storage };
            var parser = new DependentGraphParser(config);
            string dir = config.CreateWorkStageAsync().Result.WorkingDirectory;
            var ordered = parser.GetBuildOrder(new[] { function, indicator }, tracker, CancellationToken.None).ToList();
            // HeldStorage stalls the first QueryScriptsAsync until Release is set, which parks the
            // first compile that reads the store.
            var held = new HeldStorage(storage);

            using (var cts = new CancellationTokenSource())
            {
                // Only this first compile uses the held store and the cancellable token.
                var first = parser.ParallelCompileAsync(config, ordered, held, tracker, dir, cts.Token, true);
                // Entered is set when the first query arrives, so after this line one compile is
                // blocked inside the store.
                Assert.True(held.Entered.Wait(TimeSpan.FromMinutes(1)), "the function's compile did not start");
                ScriptDoc again = new ScriptDoc(indicator);
                var second = parser.ParallelCompileAsync(config, new[] { again }, storage, tracker, dir, CancellationToken.None, true);
                // SpinUntil polls until the second compile has set the copy's CompileStatusSource.
                // The half-second sleep then gives that compile time to go on before the cancel.
                Assert.True(SpinWait.SpinUntil(() => again.CompileStatusSource != null, TimeSpan.FromMinutes(1)));
                Thread.Sleep(500);
                // Cancel comes before Release, so the held query resumes only once the token is
                // already cancelled.
                cts.Cancel();
                held.Release.Set();

                Assert.True(EndWithin(first.Values.Concat(second.Values)), "the compile tasks did not end");
                // The held function compile is expected to complete despite the cancel. The
                // indicator's task in the first compile and the copy's task in the second must not
                // run to completion.
                Assert.Equal(System.Threading.Tasks.TaskStatus.RanToCompletion, first[function].Status);
                Assert.NotEqual(System.Threading.Tasks.TaskStatus.RanToCompletion, first[indicator].Status);
                Assert.NotEqual(System.Threading.Tasks.TaskStatus.RanToCompletion, second[again].Status);
            }
        }

        // Cancelled while a script's parse is being queued (the token is cancelled as the parse
        // reads its field priority): the build order ends cancelled, and so does the script's parse.
        [Fact]
        public void CancelWhileAParseIsQueuedEndsTheBuildOrderAndTheParse() => CompileDomain.Run(CancelWhileAParseIsQueuedIn);

        private static void CancelWhileAParseIsQueuedIn()
        {
            string app = "G" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
            var config = GlobalConfig.GetConfigAsync(app, "U1").Result;
            ScriptDoc script = ScriptCompilerTests.NewScript(app, "U1", ScriptType.Indicator, "Range", "plot1(High - Low);\n");
            var tracker = new FunctionTracker(config) { Storage = new StorageSqlite() };

            using (var cts = new CancellationTokenSource())
            {
                // Select is deferred, so cts.Cancel runs only when the parser enumerates
                // FieldPriority, once per enumeration. FieldType.None is the only element.
                var parser = new DependentGraphParser(config) { FieldPriority = new[] { FieldType.None }.Select(f => { cts.Cancel(); return f; }) };
                // The task form returns a task instead of throwing, so the cancel shows up in its
                // status. The Status strings in the asserts below show what state a failing task
                // reached instead.
                var order = parser.GetBuildOrderAsync(new[] { script }, tracker, cts.Token, false, true);

                Assert.True(EndWithin(new[] { order }), "the build order did not end");
                Assert.True(order.IsCanceled, order.Status.ToString());
                Assert.True(script.ParsingTree.IsCanceled, script.ParsingTree.Status.ToString());
            }
        }

        /// <summary>
        /// Waits on a continuation of WhenAll rather than on WhenAll itself, so a cancelled or
        /// faulted task still counts as ended instead of throwing. Returns false only if two
        /// minutes pass first.
        /// </summary>
        private static bool EndWithin(IEnumerable<System.Threading.Tasks.Task> tasks) =>
            System.Threading.Tasks.Task.WhenAll(tasks).ContinueWith(_ => { }).Wait(TimeSpan.FromMinutes(2));

        /// <summary>The store, with the first script query held until Release is set.</summary>
        private class HeldStorage : IStorage
        {
            private readonly IStorage m_inner;
            /// <summary>
            /// Entered marks that the first query arrived and Release lets it proceed; both start
            /// unset.
            /// </summary>
            public readonly ManualResetEventSlim Entered = new ManualResetEventSlim();
            public readonly ManualResetEventSlim Release = new ManualResetEventSlim();

            public HeldStorage(IStorage inner) { m_inner = inner; }

            public bool DryRun { get => m_inner.DryRun; set => m_inner.DryRun = value; }

            /// <summary>
            /// Only the first call is held: it sets Entered and returns a pool task that blocks on
            /// Release before querying the inner store. Later calls go straight through.
            /// </summary>
            public System.Threading.Tasks.Task<IEnumerable<ScriptDoc>> QueryScriptsAsync(object q)
            {
                if (Entered.IsSet)
                    return m_inner.QueryScriptsAsync(q);
                Entered.Set();
                return System.Threading.Tasks.Task.Run(() => { Release.Wait(); return m_inner.QueryScriptsAsync(q); });
            }

            /// <summary>
            /// Every other member passes the call unchanged to the inner store.
            /// </summary>
            public System.Threading.Tasks.Task<IEnumerable<ScriptCompileInfo>> QueryScriptCompileInfosAsync(object q) => m_inner.QueryScriptCompileInfosAsync(q);
            public System.Threading.Tasks.Task InsertScriptsAsync(object q) => m_inner.InsertScriptsAsync(q);
            public System.Threading.Tasks.Task UpdateScriptsAsync(object q) => m_inner.UpdateScriptsAsync(q);
            public System.Threading.Tasks.Task DeleteScriptsAsync(object q) => m_inner.DeleteScriptsAsync(q);
            public System.Threading.Tasks.Task<IEnumerable<FolderDoc>> QueryScriptFoldersAsync(object q) => m_inner.QueryScriptFoldersAsync(q);
            public System.Threading.Tasks.Task InsertScriptFoldersAsync(object q) => m_inner.InsertScriptFoldersAsync(q);
            public System.Threading.Tasks.Task UpdateScriptFoldersAsync(object q) => m_inner.UpdateScriptFoldersAsync(q);
            public System.Threading.Tasks.Task DeleteScriptFoldersAsync(object q) => m_inner.DeleteScriptFoldersAsync(q);
        }
    }
}
