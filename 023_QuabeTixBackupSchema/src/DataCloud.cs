using System.Runtime.Serialization;

namespace QuabeTix.Backup.Schema
{
    /// <summary>
    /// Storage quota and usage used for display.
    /// </summary>
    [DataContract]
    public class DataCloud
    {
        public decimal TotalStorageUsed { get; set; }
        public decimal StorageLimit { get; set; }
        public string ExpirationDate { get; set; }
    }
}
