/*
 * ILogSink receives entries with per-call settings, while ILogSink2 adds setup, teardown and an
 * encryption switch.
 */
using System.Collections.Specialized;

namespace BrideVo.Log
{
    public interface ILogSink
    {
        void Report(LogEntry entry, NameValueCollection setting);
    }

    public interface ILogSink2
    {
        void Init(NameValueCollection setting);

        void Fini();

        void LogEncrypt(bool NeedEncrypt);
    }
}
