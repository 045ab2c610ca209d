/*
 * A single-method receiver for alert entries, kept apart from the general log sinks.
 */
namespace BrideVo.Log
{
    public interface ILogAlert
    {
        void LogAlert(AlertEntry alert);
    }
}
