/*
 * Runs an external program described by StartInfo and captures its output, either blocking with
 * Run or event-driven with RunAsync. Run enforces ExecutionTimeout and kills the process when it
 * is exceeded. RunAsync has no time limit of its own and stops early only when its token is
 * cancelled. Both methods produce a ProcessResult and leave the captured text in the fields that
 * StdOutput and StdError read. StartInfo must redirect standard output and standard error, because
 * both methods read those streams.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BrideVo.Util;

namespace BrideVo.Common.Process
{
    /// <summary>
    ///     Plumbing for running a task with cancellation.
    /// </summary>
    public class ExternalProcess
    {
        /// <summary>
        ///     Maximum time for execution process (default: 60 seconds).
        /// </summary>
        public TimeSpan ExecutionTimeout { get; set; } = TimeSpan.FromSeconds(60);

        /// <summary>
        ///     Contents of any data written to standard output.
        /// </summary>
        public string StdOutput => m_std_output.ToString();

        /// <summary>
        ///     Contents of any data written to diagnostic output.
        /// </summary>
        public string StdError => m_std_error.ToString();

        public ProcessStartInfo StartInfo { get; set; }

        /// <summary>
        ///     Executes a command in a process, blocking until execution.
        /// </summary>
        public ProcessResult Run()
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();

            // StartInfo must be set before the call. The process is disposed when Run returns.
            using (System.Diagnostics.Process proc = new System.Diagnostics.Process { StartInfo = StartInfo })
            {
                proc.Start();

                // Standard error is read in the background while standard output is read, so a
                // full pipe buffer on either stream cannot stall both processes.
                var errTask = proc.StandardError.ReadToEndAsync();
                // ReadToEnd returns only once the process closes its standard output, so the
                // timeout below counts from that point rather than from Start.
                m_std_output.Append(proc.StandardOutput.ReadToEnd());
                // Text is appended to the instance buffers, which Run does not clear, so calling
                // Run twice on one instance returns the text of both runs.
                m_std_error.Append(errTask.Result);

                // The timeout is passed as whole milliseconds, so the default 60 seconds becomes
                // 60000.
                if (!proc.WaitForExit((int)ExecutionTimeout.TotalMilliseconds))
                {
                    m_std_error.Append($"timeout for {ExecutionTimeout}");
                    // Responding only chooses the wording of the note; the process is killed
                    // either way.
                    if (proc.Responding)
                    {
                        m_std_error.AppendLine(", still running.");
                    }
                    else
                    {
                        m_std_error.AppendLine(", not responding");
                    }
                    proc.Kill();
                }

                sw.Stop();
                // ExitCode is read after any Kill. StartTime, the processor times and IsKilled
                // keep their default values on this path.
                return new ProcessResult
                {
                    ExitCode = proc.ExitCode,
                    StdErr = StdError,
                    StdOut = StdOutput,
                    Elapsed = sw.Elapsed,
                };
            }
        }

        /// <summary>
        ///     Executes in a new process, size of buffered output is unlimited.
        /// </summary>
        /// <param name="token">Observes a System.Threading.CancellationToken.</param>
        /// <returns>A Task{ProcessResult} that represents the async process.</returns>
        public Task<ProcessResult> RunAsync(CancellationToken token)
        {
            // The stopwatch is stopped in the Exited handler, so Elapsed covers the time from this
            // call until the process exits.
            var sw = new Stopwatch();
            sw.Start();

            var tcs = new TaskCompletionSource<ProcessResult>();

            // Local buffers collect this run's output and replace the instance buffers only when
            // the process exits.
            var stdout = new StringBuilder();
            var stderr = new StringBuilder();

            var proc = new System.Diagnostics.Process
            {
                StartInfo = StartInfo
            };

            bool isStarted = false;
            bool isKilled = false;

            // Cancelling kills the process only between Start and exit. If the token is already
            // cancelled, Register runs this callback at once, before Start, and the process is
            // then not killed.
            var ctr = token.Register(() =>
            {
                if (!isStarted)
                    return;

                if (proc.HasExited)
                    return;

                // isKilled is set before Kill, so IsKilled is true even if Kill then throws and
                // the error is only logged.
                isKilled = true;
                try
                {
                    proc.Kill();
                }
                catch (Exception ex)
                {
                    var properties = new NameValueCollection() {
                        {"FileName",StartInfo.FileName },
                        {"Arguments",StartInfo.Arguments },
                        {"WorkingDirectory",StartInfo.WorkingDirectory }
                    };
                    GlobalConfig.Logger.LogException(ex, properties);
                }
            });

            // Without this setting Exited is not raised, and the returned task would never
            // complete.
            proc.EnableRaisingEvents = true;


            proc.OutputDataReceived += (object sender, DataReceivedEventArgs args) =>
            {
                // At the end of the stream Data is null, and AppendLine(null) adds only a line
                // break, so each captured text ends with one extra newline.
                stdout.AppendLine(args.Data);
            };

            proc.ErrorDataReceived += (object sender, DataReceivedEventArgs args) =>
            {
                stderr.AppendLine(args.Data);
            };

            proc.Exited += (object sender, EventArgs args) =>
            {
                sw.Stop();
                try
                {
                    // Waits until the asynchronous output and error readers have delivered all data.
                    proc.WaitForExit();
                    // From here on, StdOutput and StdError show this run's text.
                    m_std_output = stdout;
                    m_std_error = stderr;
                    tcs.SetResult(new ProcessResult
                    {
                        ExitCode = proc.ExitCode,
                        StdErr = stderr.ToString(),
                        StdOut = stdout.ToString(),
                        Elapsed = sw.Elapsed,
                        StartTime = proc.StartTime,
                        ExitTime = proc.ExitTime,
                        UserProcessorTime = proc.UserProcessorTime,
                        TotalProcessorTime = proc.TotalProcessorTime,
                        IsKilled = isKilled
                    });
                }
                catch (Exception ex)
                {
                    GlobalConfig.Logger.LogException(ex);
                    // The returned task faults with the same exception.
                    tcs.TrySetException(ex);
                }
                finally
                {
                    // The registration and the process are disposed only after the result has been
                    // read from the process.
                    ctr.Dispose();
                    proc.Dispose();
                }
            };

            try
            {
                // If Start or BeginOutputReadLine throws, the catch block below disposes the
                // process and the registration and rethrows, so no task is returned.
                isStarted = proc.Start();

                proc.BeginOutputReadLine();
                proc.BeginErrorReadLine();

                return tcs.Task;
            }
            catch
            {
                ctr.Dispose();
                proc.Dispose();
                throw;
            }
        }

        /// <summary>
        /// RunAsync replaces these buffers when the process exits, and Run appends to them.
        /// </summary>
        private StringBuilder m_std_output = new StringBuilder();
        private StringBuilder m_std_error = new StringBuilder();
    }
}
