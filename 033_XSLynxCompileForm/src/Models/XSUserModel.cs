/*
 * Holds one app/user pair and compiles its stored scripts, publishing status text, progress counts
 * and the final exception as change-notifying properties for binding. CompileAsync queries the
 * scripts, narrows them down, and asks a dependency parser for a build order. It then starts
 * parallel compilation and polls the per-script tasks to update progress until all finish.
 * Equality and hashing both derive from AppId concatenated with UserId.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using System.Diagnostics;
using System.Collections.Generic;
using System.ComponentModel;
using BrideVo.Common.Script;
using XSLynxDependentGraphParse;
using static BrideVo.Common.Extensions;

namespace XSLynxCompileForm.Models
{
    public class XSUserModel : IEquatable<XSUserModel>, INotifyPropertyChanged
    {
        public string AppId { get; set; }
        public string UserId { get; set; }

        protected string m_text;
        public string Text
        {
            get
            {
                return this.m_text;
            }
            set
            {
                this.m_text = value;
                this.OnPropertyChanged(nameof(Text));
            }
        }

        protected int m_progress;
        public int Progress
        {
            get
            {
                return this.m_progress;
            }
            set
            {
                this.m_progress = value;
                this.OnPropertyChanged(nameof(Progress));
            }
        }

        protected int m_total_progress;
        public int TotalProgress
        {
            get
            {
                return this.m_total_progress;
            }
            set
            {
                this.m_total_progress = value;
                this.OnPropertyChanged(nameof(TotalProgress));
            }
        }

        protected bool m_is_indeterminate = true;
        public bool IsIndeterminate
        {
            get
            {
                return this.m_is_indeterminate;
            }
            set
            {
                this.m_is_indeterminate = value;
                this.OnPropertyChanged(nameof(IsIndeterminate));
            }
        }

        protected Exception m_exception;
        public Exception Exception
        {
            get
            {
                return this.m_exception;
            }
            // Setting Exception raises notifications for IsFaulted and IsCancelled, not for
            // Exception itself.
            set
            {
                this.m_exception = value;
                this.OnPropertyChanged(nameof(IsFaulted));
                this.OnPropertyChanged(nameof(IsCancelled));
            }
        }

        /// <summary>
        /// Cancellation is kept apart: an OperationCanceledException makes IsCancelled true and
        /// IsFaulted false.
        /// </summary>
        public bool IsFaulted
        {
            get
            {
                return this.Exception != null && (this.Exception is OperationCanceledException) == false;
            }
        }

        public bool IsCancelled
        {
            get
            {
                return this.Exception is OperationCanceledException;
            }
        }

        protected float m_progress_percent;
        public float ProgressPercent
        {
            get
            {
                return this.m_progress_percent;
            }
            set
            {
                this.m_progress_percent = value;
                this.OnPropertyChanged(nameof(ProgressPercent));
            }
        }

        public bool DryRun { get; set; } = false;

        public async Task CompileAsync(BrideVo.Common.GlobalConfig config, CancellationToken cancel_token)
        {
            var storage = new XQScriptStore.StorageMSSql() { DryRun = this.DryRun };

            this.Text = "查詢腳本";
            // This query runs before the try block, so a failure here is not stored in Exception
            // or Text.
            var scripts = await storage.QueryScriptsAsync(new
            {
                AppId = this.AppId,
                UserId = this.UserId,
                Status = 0
            });

            try
            {
                cancel_token.ThrowIfCancellationRequested();
                // Groups names case-insensitively, then by type; only auto-trade (entry) groups are cut to
                // their newest entry by UpdateTime, other types keep all rows.
                scripts = scripts.GroupBy(s => s.Name, StringComparer.OrdinalIgnoreCase)
                    .SelectMany(g => g.GroupBy(s => s.Scripttype).SelectMany(gg =>
                    {
                        //依類型處理, 進入點只處理最新一筆.
                        if (gg.Key == (int)BrideVo.Script.ScriptType.AutoTrade)
                        {
                            // OrderBy is stable, so after Reverse the row kept among equal
                            // UpdateTime values is the last one in source order.
                            return gg.OrderBy(s => s.UpdateTime).Reverse().Take(1);
                        }
                        return gg;
                    }));

                var allowScriptTypes = new HashSet<BrideVo.Script.ScriptType>() {
                    BrideVo.Script.ScriptType.Function,
                    BrideVo.Script.ScriptType.AutoTrade,
                };

                // Only function and auto-trade (entry) scripts are compiled; other types are dropped after the
                // Entry reduction.
                scripts = scripts.Where(s => allowScriptTypes.Contains((BrideVo.Script.ScriptType)s.Scripttype));

                // Only a value that bool.TryParse reads as true, such as "True", skips the filter
                // below and compiles every remaining script. A missing, unparsable or false
                // setting keeps the filter.
                if (!bool.TryParse(BrideVo.Common.GlobalConfig.Configuration.AppSettings("ForceCompile"), out var forceCompile) || !forceCompile)
                {
                    // Keeps scripts never compiled, plus succeeded ones whose target file is out
                    // of date; compiled scripts that did not succeed are dropped. The chain is
                    // deferred LINQ, so these checks rerun on each enumeration, and each check
                    // blocks on .Result.
                    scripts = scripts.Where(s => s.Compiled == false || (s.Succeeded && !BrideVo.Common.Script.ScriptDocExtensions.IsTargetFileUpToDate(s, config, BrideVo.Common.EngineMode.None, null).Result));
                }

                if (!scripts.Any())
                {
                    this.Text = "沒有腳本需要編譯。";
                    return;
                }

                var parser = new XSLynxDependentGraphParse.DependentGraphParser(config);

                this.Text = "分析相依性中 ...";
                var tracker = new XSLynxCompile.FunctionTracker(config) { Storage = storage };
                var build_order = parser.GetBuildOrder(scripts, tracker, cancel_token, false);

                cancel_token.ThrowIfCancellationRequested();

                this.Text = "編譯中 ...";
                var tasks = parser.ParallelCompileAsync(config, build_order, storage, tracker, null, cancel_token, true, this.DryRun);

                // TotalProgress is the task count; with zero tasks the polling loop does not run.
                this.TotalProgress = tasks.Count();
                this.Progress = 0;
                this.IsIndeterminate = false;
                var done = new HashSet<BrideVo.Script.ScriptDoc>();
                var sw = new Stopwatch();
                sw.Start();

                // Each pass either records newly completed tasks or blocks until one finishes. For
                // example, 3 of 12 done gives Progress 3 and ProgressPercent 25.
                while (this.Progress != this.TotalProgress)
                {
                    var listRunToCompletion = tasks.Where(t => done.Contains(t.Key) == false && t.Value.IsCompleted);
                    if (listRunToCompletion.Any() == false)
                    {
                        var pendingTasks = tasks.Keys.Except(done).Select(script => tasks[script]).ToArray();
                        // WaitAny with the token throws OperationCanceledException on
                        // cancellation. The catch then records it, so IsCancelled becomes true.
                        Task.WaitAny(pendingTasks, cancel_token);
                    }
                    else
                    {
                        foreach (var i in listRunToCompletion) done.Add(i.Key);
                        this.Progress = done.Count();
                        this.ProgressPercent = (float)this.Progress / this.TotalProgress * 100;
                        // Shows the name of the first still-running script, or null once every
                        // task has completed.
                        this.Text = tasks.FirstOrDefault(t => t.Value.IsCompleted == false).Key?.Name;
                    }
                }
                // Progress counts completion, not success; WhenAll is what rethrows a faulted
                // compile task.
                await Task.WhenAll(tasks.Values);
                sw.Stop();
                this.Text = sw.Elapsed.ToString();
            }
            catch (Exception ex)
            {
                this.Text = ex.Message;
                this.Exception = ex;
                // Rethrowing with "throw;" keeps the original stack for the caller after Text and
                // Exception are set.
                throw;
            }
            finally
            {
                // The progress bar leaves indeterminate mode even on the early "nothing to
                // compile" return or on an error.
                this.IsIndeterminate = false;
            }
        }

        #region IEquatable<XSUserModel>
        public bool Equals(XSUserModel other)
        {
            // Models are equal when their AppId+UserId strings hash alike, so "A1"/"U2" and
            // "A1U"/"2" both hash "A1U2". A null other throws.
            return other.GetHashCode() == this.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // Anything that is not an XSUserModel, including null, compares as false.
            return (obj as XSUserModel)?.Equals(this) ?? false;
        }

        public override int GetHashCode()
        {
            return (AppId + UserId).GetHashCode();
        }
        #endregion

        public override string ToString()
        {
            return AppId + '/' + UserId;
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion
    }
}
