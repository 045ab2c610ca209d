/*
 * Records process-level metrics with prometheus-net and serves them over HTTP on the loopback
 * address, port 9464, from the moment an instance is constructed. Every metric carries the current
 * process name as its module label. The PELTAREN metrics add an action label of query or upload,
 * requests add a sender label and compile errors add a result label. Callers pair each Create
 * method with its Dispose method, so the working-user and database-job gauges rise and fall, while
 * the matching counters only grow. Db_handle and the PELTAREN handle methods add each duration to
 * a running counter total and record it in a histogram.
 */
using Prometheus;
using System;
using System.Diagnostics;
using BrideVo.Script;

namespace BrideVo.Common
{
    public class MetricCollector
    {
        private MetricServer _exposer = new MetricServer("127.0.0.1", 9464); // prometheus-net exposes the metrics ("XSMetricCollector")


        private Counter _counter = Metrics.CreateCounter("Compile_OnRequest_counter", "Compile_Request Known Senders", "module", "KnownSenders");

        private Gauge up_family = Metrics.CreateGauge("up", "module is alive", "module");


        private Counter Counter_login_users = Metrics.CreateCounter("Login_work_users", "Login_work_users", "module");
        private Counter Counter_logout_users = Metrics.CreateCounter("Logout_work_users", "Logout_work_users", "module");

        private Gauge Gauge_connecting_db_jobs = Metrics.CreateGauge("Connecting_db_jobs", "Connecting_db_jobs", "module");
        private Gauge Gauge_working_users = Metrics.CreateGauge("Working_users", "Working_users", "module");

        /// <summary>
        /// A value of 500 falls in the 1000, 10000, 20000 and +Inf buckets, since Prometheus
        /// buckets are cumulative; a value above 20000 lands only in +Inf.
        /// </summary>
        private Histogram Histogram_get_Config = Metrics.CreateHistogram("GetConfig", "GetConfig", new[] { "module" }, new HistogramConfiguration { Buckets = new double[] { 100, 1000, 10000, 20000 } });

        private Histogram  Histogram_db_handle = Metrics.CreateHistogram("db_handle", "db_handle", new[] { "module" }, new HistogramConfiguration { Buckets = new double[] { 100, 1000, 10000, 20000 } });
        private Histogram  Histogram_peltaren_handle = Metrics.CreateHistogram("peltaren_handle", "peltaren_handle", new[] { "module", "action" }, new HistogramConfiguration { Buckets = new double[] { 100, 1000, 10000, 20000 } });

        private Counter Counter_peltaren_error = Metrics.CreateCounter("peltaren_error", "peltaren_error", "module");
        private Counter Counter_peltaren_elapsed_time = Metrics.CreateCounter("peltaren_elapsed_time", "peltaren_elapsed_time", "module", "action");
        private Counter Counter_db_elapsed_time = Metrics.CreateCounter("db_elapsed_time", "db_elapsed_time", "module");
        private Counter Counter_compile_error = Metrics.CreateCounter("compile_error", "compile_error", "module", "result");

        /// <summary>
        /// Field initializers run before the constructor body, so this is set before the first
        /// Labels call.
        /// </summary>
        String processName = System.Diagnostics.Process.GetCurrentProcess().ProcessName;

        public MetricCollector()
        {
            _exposer.Start();

            // A fresh gauge starts at 0, so this reads 1 for the process.
            up_family.Labels(processName).Inc();
        }

        public void CreateUser()
        {
            Counter_login_users.Labels(processName).Inc();
            // Working_users rises here and falls in DisposeUser, so an unmatched call leaves it
            // off by one.
            Gauge_working_users.Labels(processName).Inc();
        }

        public void DisposeUser()
        {
            Counter_logout_users.Labels(processName).Inc();
            Gauge_working_users.Labels(processName).Dec();
        }

        public void CreateDBConnect()
        {
            Gauge_connecting_db_jobs.Labels(processName).Inc();
        }

        public void DisposeDBConnect()
        {
            Gauge_connecting_db_jobs.Labels(processName).Dec();
        }

        public void GetConfigTime(double time)
        {
            Histogram_get_Config.Labels(new[] { processName }).Observe(time);
        }

        public void OnRequest(KnownSenders? sender)
        {
            // A null sender becomes an empty label value, since Nullable.ToString returns an empty
            // string when there is no value.
            _counter.Labels(new[] { processName, sender.ToString() }).Inc();
        }

        public void Db_handle(double time)
        {
            Counter_db_elapsed_time.Labels(new[] { processName }).Inc(time);
            Histogram_db_handle.Labels(new[] { processName }).Observe(time);
        }

        public void PELTAREN_handle_query(double time)
        {
            Counter_peltaren_elapsed_time.Labels(new[] { processName,  "query" }).Inc(time);
            Histogram_peltaren_handle.Labels(new[] { processName, "query" }).Observe(time);
        }

        public void PELTAREN_handle_upload(double time)
        {
            Counter_peltaren_elapsed_time.Labels(new[] { processName, "upload" }).Inc(time);
            Histogram_peltaren_handle.Labels(new[] { processName, "upload" }).Observe(time);
        }

        public void PELTAREN_Error()
        {
            Counter_peltaren_error.Labels(processName).Inc();
        }

        public void Compile_Error(CompileStatus CompileError)
        {
            // The label is the status's numeric value; a status whose value is 3 is labelled "3".
            Counter_compile_error.Labels(new[] { processName, string.Format("{0}", (int)CompileError)}).Inc();
        }
    }
}
