/*
 * Loads the config for one app and user, then reads the stored scripts of every ScriptType except
 * None. It orders them by dependency, compiles them in parallel and reports progress through bound
 * properties. CompileAllAsync is the single entry point: it builds the Cancel command around a
 * CancellationTokenSource. After all compile tasks finish, it writes GlobalConfig.ScriptVersion to
 * a version file, which Compiled later compares. UI-facing updates go through InvokeOnUI. History
 * first holds a greeting, is cleared when the first script completes, and then lists each finished
 * script.
 */
using BrideVo.Common;
using BrideVo.Common.Data;
using BrideVo.Script;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CalteTor;
using XSLynxCompile;
using XSLynxDependentGraphParse;
using static XSLynxDependentGraphParse.DependentGraphParserExtension;

namespace XSLynxCompileForm.ClientEnd;

public class TinyWindowViewModel : ViewModelBase {
    #region [props]

    protected bool isIndeterminate;

    public ObservableCollection<object> History { get; set; }

    public string AppId {
        get {
            return this.Config.AppID;
        }
    }

    public string UserId {
        get {
            return this.Config.UserID;
        }
    }

    public bool IsIndeterminate {
        get {
            return this.isIndeterminate;
        }
        set {
            this.isIndeterminate = value;
            OnPropertyChanged(nameof(IsIndeterminate));
        }
    }

    protected int scriptsToCompile;

    public int ScriptsToCompile {
        get {
            return this.scriptsToCompile;
        }
        set {
            this.scriptsToCompile = value;
            OnPropertyChanged(nameof(ScriptsToCompile));
        }
    }

    protected int scriptsCompiled;

    public int ScriptsCompiled {
        get {
            return this.scriptsCompiled;
        }
        set {
            this.scriptsCompiled = value;
            OnPropertyChanged(nameof(ScriptsCompiled));
        }
    }

    protected object status;

    public object Status {
        get {
            return this.status;
        }
        set {
            this.status = value;
            OnPropertyChanged(nameof(Status));
        }
    }

    protected ICommand cancel;

    public ICommand Cancel {
        get {
            return this.cancel;
        }
        protected set {
            this.cancel = value;
            OnPropertyChanged(nameof(Cancel));
        }
    }

    protected Application App {
        get {
            return Application.Current;
        }
    }
    #endregion



    protected IEnumerable<ScriptType> TargetScriptTypes { get; }

    public GlobalConfig Config { get; protected set; }

    /// <summary>
    /// Compiles the scripts of every kind the user's store keeps (-appid X -userid Y).
    /// </summary>
    public TinyWindowViewModel(string appid, string userid) {
        // Waits synchronously for the config, so AppId, UserId and the bin paths are usable as
        // soon as construction returns.
        this.Config = GlobalConfig.GetConfigAsync(appid, userid).Result;
        this.History = new ObservableCollection<object>();
        // Materialized once, so later enum members other than None are included without changes
        // here.
        this.TargetScriptTypes = Enum.GetValues(typeof(ScriptType)).Cast<ScriptType>().Where(t => t != ScriptType.None).ToList();
    }

    ~TinyWindowViewModel() {
        this.Config.Dispose();
    }

    public string UserBinPath {
        get {
            // Plain concatenation with no separator added; the version file path is this same
            // string with ".version" appended.
            return GlobalConfig.XSFolder + this.Config.UserBinDir;
        }
    }

    public string VersionFilePath {
        get {
            return UserBinPath + ".version";
        }
    }

    public bool Valid {
        get {
            return Directory.Exists(UserBinPath);
        }
    }

    public bool Compiled {
        get {
            // Reads the leading bytes as an Int32, matching the BitConverter.GetBytes write at the
            // end of CompileAllAsync. The result is false when the file is missing or holds a
            // different version.
            return File.Exists(VersionFilePath) && BitConverter.ToInt32(File.ReadAllBytes(VersionFilePath), 0) == GlobalConfig.ScriptVersion;
        }
    }

    /// <summary>
    /// Do job: compile all script.
    /// </summary>
    public async Task CompileAllAsync() {
        try {
            using CancellationTokenSource cts = new();
            // Both this flag and cts are captured by the Cancel command's can-execute check. The
            // command turns unavailable once the run completes or cancellation is requested.
            bool isCompleted = false;

            this.Cancel = new RelayCommand(() => {
                // Cancellation is requested only after the user confirms with Yes.
                if (MessageBox.Show(
                    $"{App.FindResource("confirmCancelMessage")}",
                    $"{App.FindResource("cancel")}",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question) == MessageBoxResult.Yes) {
                    cts.Cancel();
                }
            }, () => { return !isCompleted && !cts.IsCancellationRequested; });

            // Same path as VersionFilePath.
            string version_file = GlobalConfig.XSFolder + this.Config.UserBinDir + ".version";

            InvokeOnUI(History.Add, App.FindResource("helloMessage"));
            // Paired with CompleteWorkStage in the finally below, so the stage is closed even on
            // failure or cancellation.
            var stage = await this.Config.CreateWorkStageAsync();
            try {
                var storage = new StorageSqlite();
                var scripts = await storage.QueryScriptsAsync(TargetScriptTypes.Select(i => new { AppId, UserId, Type = i }));

                // Matches a settotalbar(...) call ending in a semicolon, optionally already inside
                // braces, and captures the call without the braces.
                var rgx = new System.Text.RegularExpressions.Regex("[{]?(settotalbar[ \t\r\n]*\\([ \t\r\n]*([^;)]|[\r\n])+[ \t\r\n]*\\)[ \t\r\n]*;)[}]?", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                // Select is deferred, so this rewrite runs each time scripts is enumerated, both
                // in GetBuildOrder and again in Count.
                scripts = scripts.Select(i => {
                    if (i.Scripttype != (int)ScriptType.Indicator) {
                        return i;
                    }
                    var s = rgx.Replace(i.XS, "{$1}");
                    // An unbraced "settotalbar(1);" becomes "{settotalbar(1);}", two characters
                    // longer, so it is kept. An already braced call maps to identical text, so XS
                    // is left as is.
                    if (s.Length > i.XS.Length) {
                        i.XS = s;
                    }
                    return i;
                });

                var tracker = new FunctionTracker(this.Config) { Storage = storage };

                Status = App.FindResource("buildCompileOrder");
                // The progress bar stays indeterminate while the build order is computed, before
                // any count is known.
                IsIndeterminate = true;
                var parser = new DependentGraphParser(this.Config);
                var ordered = parser.GetBuildOrder(scripts, tracker, cts.Token).ToList();
                Status = App.FindResource("readyToCompile");
                ScriptsToCompile = scripts.Count();

                var startAt = DateTime.UtcNow;
                // Each pair maps a ScriptDoc to its compile task. A continuation reports progress
                // for each one, and WhenAll waits for all of them.
                await Task.WhenAll(parser.ParallelCompileAsync(this.Config, ordered, storage, tracker, stage.WorkingDirectory, cts.Token)
                    .Select(async k => {
                        ScriptDoc script = k.Key;
                        await k.Value.ContinueWith(prev => {
                            // A canceled compile becomes an OperationCanceledException, caught
                            // below. A faulted one rethrows its original exception through WhenAll
                            // to the caller.
                            if (prev.IsCanceled) {
                                cts.Token.ThrowIfCancellationRequested();
                            }
                            if (prev.IsFaulted) {
                                prev.GetAwaiter().GetResult();
                            }
                            var now = DateTime.UtcNow;
                            InvokeOnUI(() => {
                                // The first completion clears the greeting and switches the bar to
                                // determinate.
                                if (ScriptsCompiled == 0) {
                                    History.Clear();
                                    IsIndeterminate = false; // start progress bar.
                                }
                                ScriptsCompiled++;
                                // For example, 30 scripts done after 10 s gives a speed of 3/s.
                                // With 120 in total, the percentage is 25.00 and the remaining
                                // time is 90 / 3 = 30 s, shown as 00:00:30.
                                var speed = scriptsCompiled / (now - startAt).TotalSeconds;
                                Status = string.Format($"{App.FindResource("progressMessage")}",
                                    ScriptsCompiled,
                                    ScriptsToCompile,
                                    string.Format("{0:0.00}", (float)ScriptsCompiled / (float)ScriptsToCompile * 100.0f),
                                    string.Format("{0:0.00}", speed),
                                    ((TimeSpan.FromSeconds((ScriptsToCompile - ScriptsCompiled) / speed))).ToString(@"hh\:mm\:ss"));
                                // Entries are numbered by position in the build order, not by
                                // completion order, since parallel tasks finish out of order.
                                History.Add($"{ordered.IndexOf(script) + 1}. ({ScriptTypeExtension.ToCultureName((ScriptType)script.Scripttype)}) {script.Name}");
                            });
                        }, cts.Token);
                    }));
                // Reached only when every task succeeded. Cancellation or a fault skips the
                // version write, so Compiled stays false.
                isCompleted = true;
                File.WriteAllBytes(version_file, BitConverter.GetBytes(GlobalConfig.ScriptVersion));
            } finally {
                this.Config.CompleteWorkStage();
            }
        } catch (OperationCanceledException ce) {
            // The cancellation message becomes the status and the bar stops spinning. The
            // exception is not rethrown, so the window closes without an error box.
            InvokeOnUI(() => {
                Status = ce.Message;
                IsIndeterminate = false;
            });
        }
    }
}
