/*
 * Samples total CPU usage about once a second on a background task and raises UpdatedEvent with
 * the reading under the key "cpu". Start, guarded by a lock, launches the loop at most once; Stop
 * cancels it, and the finalizer calls Stop.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace XSLynxCompileForm
{
    class ResourceMonitor
    {
        public delegate void OnUpdated(object sender, IDictionary<string, object> args);
        public event OnUpdated UpdatedEvent;

        CancellationTokenSource cts { get; set; } = null;
        object mtx { get; set; } = new object();
        TimeSpan minPeriod { get; set; } = TimeSpan.FromSeconds(1);

        ~ResourceMonitor()
        {
            this.Stop();
        }

        public void Start()
        {
            lock (mtx)
            {
                // Once cts is set, every later Start returns here, including Start calls after
                // Stop.
                if (cts != null) return;
                cts = new CancellationTokenSource();
                Task.Run(async () =>
                {
                    var cpuCounter = new System.Diagnostics.PerformanceCounter("Processor", "% Processor Time", "_Total");
                    while (!cts.IsCancellationRequested)
                    {
                        Dictionary<string, object> e = new Dictionary<string, object>();
                        // A rate counter's first NextValue returns 0, so the first event reports
                        // 0.
                        e.Add("cpu", cpuCounter.NextValue());
                        this.UpdatedEvent?.Invoke(this, e);
                        // The event fires on a thread-pool thread, so handlers must marshal to the
                        // UI thread. After Stop, the delay throws and ends the loop.
                        await Task.Delay(minPeriod, cts.Token);
                    }
                });
            }
        }

        public void Stop()
        {
            lock (mtx) cts?.Cancel();
        }
    }
}
