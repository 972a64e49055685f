/*
 * Tracking kinds numbered one to fifteen, followed by aliases that reuse earlier values.
 */
namespace QuabeTix.Backup.Schema
{
    public enum TrackingType
    {
        Information = 1,
        Warning = 2,
        Error = 3,
        Event = 4,
        Exception = 5,
        Log = 6,
        LogError = 7,
        Process = 8,
        Trace = 9,
        Debug = 10,
        Diagnostic = 11,
        App = 12,
        ApplicationError = 13,
        Successful = 14,
        STARTING = 15,
        // Other spellings in use for the same severities.
        ERROR = Error,
        Info = Information,
        INFO = Information,
        INFORMATION = Information,
        /// <summary>
        /// Aliases share numbers, so Enum.ToString on such a value may return either name.
        /// </summary>
        Debugging = Debug
    }
}
