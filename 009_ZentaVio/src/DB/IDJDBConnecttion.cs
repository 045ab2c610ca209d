/*
 * Contract for a disposable connection configured from an XML node that creates IDJDBCommand
 * objects and takes a DbCommand in SetConnection. It exposes a ConfigId and a
 * PerformanceStart/PerformanceStop pair.
 */
namespace ZentaVio.DB
{
    using ZentaVio;
    using DJEncryption;
    using System;
    using System.Data.Common;
    using System.Text;
    using System.Xml;

    public interface IDJDBConnecttion : IDisposable
    {
        int BuildConnection();
        IDJDBCommand CreateDbCommand();
        int GetMonitorInfo(StringBuilder mesg, int type);
        int Init(XmlNode configNode);
        void PerformanceStart();
        void PerformanceStop();
        void SetConnection(DbCommand command);

        string ConfigId { get; }
    }
}
