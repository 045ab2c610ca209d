/*
 * Runs a batch compile over a list of users in the background and reports progress to a WPF view
 * through bindable properties. Start locks the semaphore, registers a CancellationTokenSource, and
 * launches an unawaited task. That task loads users through GetUsers, removes the entries from
 * GetExpiredUsers, and filters them by the optional BuildOnly setting. It then starts one
 * CompileAsync per user, throttled by CPU load and a concurrency limit. Cancel and the end of a
 * run share m_cts under the same semaphore, so only one run can hold it at a time.
 */
using BrideVo.Common;
using BrideVo.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Text;
using System.Collections.ObjectModel;
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Threading;

namespace XSLynxCompileForm.ViewModels
{
    /// <summary>
    /// Every property setter raises PropertyChanged, even when the value is unchanged. During a run
    /// these setters are called from worker threads and timer threads, not from the dispatcher.
    /// </summary>
    public class XSUserViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Shows at most the last ten users that were started. It is changed only through the
        /// dispatcher, because it is bound to the view.
        /// </summary>
        public ObservableCollection<Models.XSUserModel> Users { get; } = new ObservableCollection<XSLynxCompileForm.Models.XSUserModel>();

        #region Property
        protected bool m_dry_run;
        /// <summary>
        /// Copied into each user that GetUsers creates, so changing it affects only runs that start
        /// afterwards.
        /// </summary>
        public bool DryRun
        {
            get => m_dry_run;
            set
            {
                m_dry_run = value;
                OnPropertyChanged();
            }
        }

        protected string m_state;
        public string State
        {
            get => m_state;
            set
            {
                m_state = value;
                OnPropertyChanged();
            }
        }

        protected int m_progress = 0;
        public int Progress
        {
            get => m_progress;
            set
            {
                m_progress = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Starts at 1, and the run resets it to 0 before any users are counted.
        /// </summary>
        protected int m_total_progress = 1;
        public int TotalProgress
        {
            get => m_total_progress;
            set
            {
                m_total_progress = value;
                OnPropertyChanged();
            }
        }

        protected TimeSpan m_elapsed = TimeSpan.Zero;
        public TimeSpan Elapsed
        {
            get => m_elapsed;
            set
            {
                m_elapsed = value;
                OnPropertyChanged();
            }
        }

        protected bool isIndeterminate = false;
        public bool IsIndeterminate
        {
            get => isIndeterminate;
            set
            {
                isIndeterminate = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Guards only the check and swap of m_cts. Start releases it as soon as the background
        /// task is launched, not when the run ends.
        /// </summary>
        protected SemaphoreSlim semaphore = new SemaphoreSlim(1, 1);
        #endregion

        /// <summary>
        /// Non-null while a run owns the token. A second Start is refused until the run finishes or
        /// Cancel clears it.
        /// </summary>
        private CancellationTokenSource m_cts = null;

        public async Task Start()
        {
            // Captured before the lock is taken, so Elapsed also counts any time spent waiting for
            // the semaphore.
            var startAt = DateTime.UtcNow;

            await semaphore.WaitAsync();

            CancellationTokenSource cts = null;
            try
            {
                if (m_cts != null)
                {
                    throw new InvalidOperationException("工作已經開始。");
                }
                else
                {
                    // The local cts is kept so that the run's cleanup can tell whether m_cts still
                    // refers to its own source.
                    m_cts = cts = new CancellationTokenSource();
                }
                // Do not await this task.
#pragma warning disable CS4014
                Task.Run(async () =>
                {
                    var mon = new ResourceMonitor();
                    using (var t = new System.Timers.Timer
                    {
                        Interval = 1000,
                        AutoReset = true
                    })
                    using (cts)
                    {
                        try
                        {
                        await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            Users.Clear();
                        }));

                        IsIndeterminate = true;
                        Progress = 0;
                        TotalProgress = 0;
                        State = null;
                        Elapsed = TimeSpan.Zero;
                        // Ticks every second and rounds the wall time to whole seconds, so 12.6 s
                        // since startAt shows as 13 s.
                        t.Elapsed += (sender, e) =>
                        {
                            Elapsed = TimeSpan.FromSeconds(Math.Round((DateTime.UtcNow - startAt).TotalSeconds));
                        };
                        t.Start();

                        var expiredUsers = GetExpiredUsers(GlobalConfig.Configuration.AppSettings("ExpiredUsersFile"));
                        // Except is deferred, so the expired-users file is only parsed when the
                        // sequence is enumerated at users.Count(). A line without '|' throws at
                        // that point, and the outer catch logs it.
                        var users = (await GetUsers(GlobalConfig.Configuration.AppSettings("SqlDB"), cts.Token)).Except(expiredUsers);

                        // Parses entries of the form "app/u1,u2;APP/u3". Keys are grouped
                        // case-insensitively and upper-cased, so this example gives APP → U1, U2,
                        // U3. A missing setting leaves buildOnly null and applies no filter.
                        var buildOnly = GlobalConfig.Configuration.AppSettings("BuildOnly")?
                            .Split(';')
                            .Select(s => s.Split('/'))
                            .GroupBy(s => s.First(), s => s.Skip(1).Select(ss => ss.Split(',')), StringComparer.OrdinalIgnoreCase)
                            .ToDictionary(g => g.Key.ToUpper(), g => g.SelectMany(s => s.SelectMany(ss => ss).Select(ss => ss.ToUpper()))
                            , StringComparer.OrdinalIgnoreCase);
                        if (buildOnly != null)
                        {
                            users = users.Where(u =>
                            {
                                IEnumerable<string> userIds = null;
                                // Users whose AppId is not listed in BuildOnly are dropped
                                // entirely.
                                if (!buildOnly.TryGetValue(u.AppId, out userIds))
                                    return false;
                                return userIds.Contains(u.UserId, StringComparer.OrdinalIgnoreCase);
                            });
                        }

                        IsIndeterminate = false;
                        TotalProgress = users.Count();
                        // With Progress 3 and TotalProgress 8 this gives "3/8 37.50%". The
                        // percentage is padded to five characters.
                        State = $"{Progress}/{TotalProgress} {((float)Progress / (float)TotalProgress) * 100,5:0.00}%";

                        float cpuLowerThreshold = 50;
                        int maxUserHistory = 10;
                        // The default keeps one core free. On 8 processors the limit is 7, unless
                        // ConcurrencyUsers overrides it.
                        int limit = Environment.ProcessorCount - 1;
                        if (GlobalConfig.Configuration.AppSettings("ConcurrencyUsers") != null)
                        {
                            limit = int.Parse(GlobalConfig.Configuration.AppSettings("ConcurrencyUsers"));
                        }
                        // Counts the compiles that have been started but not yet finished. The
                        // loop increments it and each continuation decrements it, both through
                        // Interlocked.
                        int flying = 0;

                        var are = new AutoResetEvent(false);
                        // Each monitor update may release the loop to start one more user. One is
                        // always released when at most one compile is in flight. Otherwise CPU
                        // must be at or below 50 and fewer than limit compiles must be running.
                        mon.UpdatedEvent += (sender, args) =>
                        {
                            var cpu = (float)args["cpu"];
                            var toCompile = Interlocked.CompareExchange(ref flying, 0, 0);
                            if (toCompile <= 1 || (cpu <= cpuLowerThreshold && toCompile < limit))
                            {
                                are.Set();
                            }
                        };
                        mon.Start();

                        var tasks = new Dictionary<Models.XSUserModel, Task>();
                        foreach (var user in users)
                        {
                            if (cts.IsCancellationRequested)
                            {
                                break;
                            }

                            await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                // Makes room when the list is full. The first choice is an entry
                                // with no task, which happens when starting its compile threw. The
                                // next choice is one whose compile has completed. Only if neither
                                // exists is the oldest entry removed.
                                if (Users.Count >= maxUserHistory)
                                {
                                    var f = Users.FirstOrDefault(i => !tasks.ContainsKey(i)) ?? Users.FirstOrDefault(i => tasks[i].IsCompleted);
                                    if (f == null)
                                    {
                                        Users.RemoveAt(0);
                                    }
                                    else
                                    {
                                        Users.Remove(f);
                                    }
                                }
                                Users.Add(user);
                            }));

                            // Blocks the worker thread until the user's config is loaded. The
                            // config is disposed either by the continuation or by the catch below.
                            GlobalConfig config = GlobalConfig.GetConfigAsync(user.AppId, user.UserId).Result;
                            try
                            {
                                tasks.Add(user, user.CompileAsync(config, cts.Token).ContinueWith((prev_) =>
                                {
                                    try
                                    {
                                        // A cancelled compile is neither logged nor treated as an
                                        // error. It still counts toward Progress through the
                                        // finally.
                                        if (prev_.IsCanceled)
                                        {
                                            return;
                                        }
                                        else if (prev_.IsFaulted)
                                        {
                                            // Rethrowing routes a faulted compile into the catch
                                            // below, so it is logged like any other exception.
                                            ExceptionDispatchInfo.Capture(prev_.Exception).Throw();
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        if (e is AggregateException)
                                        {
                                            // Flatten unwraps nested AggregateExceptions, so the
                                            // log shows the first real inner exception.
                                            e = (e as AggregateException).Flatten().InnerException;
                                        }
                                        Logger.LogException(e);
                                    }
                                    finally
 {
                                        // Runs for every outcome, so the in-flight count, disposal
                                        // and progress stay in step with the compiles that were
                                        // started.
                                        Interlocked.Add(ref flying, -1);
                                        config.Dispose();
                                        ++Progress;
                                        State = $"{Progress}/{TotalProgress} {((float)Progress / (float)TotalProgress) * 100,5:0.00}%";
                                    }
                                }));
                            }
                            catch
                            {
                                // Reached if CompileAsync throws synchronously or tasks.Add throws
                                // on a user key that is already present.
                                config.Dispose();
                            }
                            Interlocked.Add(ref flying, 1);
                            // Waits for the next monitor signal before starting another user.
                            // AutoResetEvent keeps at most one pending Set, so several updates
                            // between waits release only one start.
                            are.WaitOne();
                        }

                        // Wait for all the compilation tasks to be completed before disposing the resources.
                        await Task.WhenAll(tasks.Values);

                        }
                        catch (Exception e)
                        {
                            // Any failure outside a single compile ends the whole run, including a
                            // failed user query, a bad ConcurrencyUsers value or a malformed
                            // expired-users line.
                            Logger.LogException(e);
                        }
                        finally
                        {
                            // m_cts is cleared under the lock so a new Start can run. If Cancel
                            // already cleared it, a newer run's source is left in place.
                            await semaphore.WaitAsync();
                            if (m_cts == cts)
                            {
                                m_cts = null;
                            }
                            semaphore.Release();
                        }
                    }
                });
#pragma warning restore CS4014
            }
            finally
            {
                // Releases the lock right after launching the run. A later Start fails until m_cts
                // is cleared.
                semaphore.Release();
            }
        }

        public async Task Cancel()
        {
            await semaphore.WaitAsync();
            try
            {
                // Clearing m_cts here lets a new Start begin while the cancelled run is still
                // draining its compiles.
                m_cts?.Cancel();
                m_cts = null;
            }
            finally {
                semaphore.Release();
            }
        }

        /// <summary>
        /// Makes two round trips on one connection. The first collects every app id from all result
        /// sets of spj_XS_FindScriptAppID, and the second fetches the users for those ids.
        /// </summary>
        protected async Task<IEnumerable<Models.XSUserModel>> GetUsers(string conn_str,
            CancellationToken token)
        {
            using (var conn = new System.Data.SqlClient.SqlConnection(conn_str))
            {
                conn.Open();
                List<string> appids;
                using (var cmd = new System.Data.SqlClient.SqlCommand()
                {
                    // Find out appids
                    CommandText = $"exec spj_XS_FindScriptAppID;",
                    Connection = conn
                })
                using (var reader = await cmd.ExecuteReaderAsync(token))
                {
                    var items = new List<string>();
                    do
                    {
                        while (await reader.ReadAsync())
                        {
                            items.Add(reader.GetString(0));
                        }
                    } while (reader.NextResult());
                    appids = items;
                }

                using (var cmd = new System.Data.SqlClient.SqlCommand()
                {
                    CommandText = string.Join(String.Empty, appids.Select((s, idx) => $"exec spj_XS_FindScriptUsersByAppID @appid{idx};")),
                    Connection = conn
                })
                {
                    for (int j = 0; j < appids.Count; ++j)
                    {
                        cmd.Parameters.AddWithValue($"@appid{j}", appids[j]);
                    }
                    using (var reader = await cmd.ExecuteReaderAsync(token))
                    {
                        var users = new List<Models.XSUserModel>();
                        // Result set i answers the i-th exec, so its rows belong to appids[i].
                        // This relies on the sets arriving in batch order.
                        for (int i = 0; ; ++i)
                        {
                            while (await reader.ReadAsync(token))
                            {
                                users.Add(new Models.XSUserModel
                                {
                                    AppId = appids.ElementAt(i),
                                    UserId = reader.GetString(0),
                                    DryRun = DryRun
                                });
                            }
                            if (!reader.NextResult())
                                break;
                        }
                        return users;
                    }
                }
            }
        }

        protected void OnPropertyChanged([global::System.Runtime.CompilerServices.CallerMemberName] string name = null)
        {
            if (name == null)
            {
                // CallerMemberName supplies the name when a property setter calls this. Null only
                // arrives when a caller passes it explicitly.
                throw new ArgumentNullException(nameof(name));
            }
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }

        private IEnumerable<Models.XSUserModel> GetExpiredUsers(string file)
        {
            if (string.IsNullOrEmpty(file) ||
                !System.IO.File.Exists(file))
            {
                return Enumerable.Empty<Models.XSUserModel>();
            }

            // Each line is expected as "appid|userid". Only the first two fields are used, and any
            // extra fields are ignored.
            return System.IO.File.ReadAllLines(file)
                .Select(
                    l =>
                    {
                        var entry = l.Split('|');
                        return new Models.XSUserModel()
                        {
                            AppId = entry.First(),
                            UserId = entry.ElementAt(1),
                        };
                    }
                );
        }
    }
}
