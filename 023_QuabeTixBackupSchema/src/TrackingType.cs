namespace QuabeTix.Backup.Schema
{
    /// <summary>
    /// Starts at 1 so that 0 stays distinct from every severity.
    /// </summary>
    public enum TrackingType
    {
        Information = 1,
        Warning = 2,
        Error = 3,
        Event = 4
    }
}
