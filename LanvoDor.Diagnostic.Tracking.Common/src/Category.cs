/*
 * Lists the categories a log entry can belong to, stored by name.
 */
namespace LanvoDor.Diagnostic.Tracking.Common
{
    public enum Category
    {
        General = 0,
        Trace = 1,
        Exception = 2
    }
}
