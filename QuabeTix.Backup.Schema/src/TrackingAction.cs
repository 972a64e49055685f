using System;

namespace QuabeTix.Backup.Schema
{
    /// <summary>
    /// One user action as it is tracked and written to the ActionTracking log. ActionTracking is
    /// the same entry as it is read back for display, with Success as text.
    /// </summary>
    public class TrackingAction
    {
        public DateTime Timestamp { get; set; }
        public string Action { get; set; }
        public string Detail { get; set; }
        public string User { get; set; }
        public string UserNameId { get; set; }
        public string CompanyName { get; set; }
        public string CompanyProduct { get; set; }
        public string CompanyAlias { get; set; }
        public string Comments { get; set; }
        public bool Success { get; set; }
        public string System { get; set; }
    }
}
