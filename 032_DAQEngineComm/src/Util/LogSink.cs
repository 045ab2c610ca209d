/*
 * Declares three logging contracts: sinks that report each LogEntry with its settings, sinks with
 * setup and teardown, and alert receivers.
 */
using System.Collections.Specialized;

namespace DAQEngineComm.Util {
    public interface ILogSink {
        void Report(LogEntry entry, NameValueCollection setting);
    }

    public interface ILogSink2 {
        void Init(NameValueCollection setting);
        void Fini();
    }

    public interface ILogAlert {
        void LogAlert(AlertEntry alert);
    }
}
