/*
 * Severity levels, each a distinct power of two, cast to int for Log.Severity.
 */
namespace LanvoDor.Diagnostic.Tracking.Common
{
    public enum TraceEventType
    {
        Critical = 1,
        Error = 2,
        Warning = 4,
        Information = 8,
        Verbose = 16
    }
}
