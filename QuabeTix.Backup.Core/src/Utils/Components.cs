/*
 * Plain data holder for one configuration component: path, name, hash, baseline and ID, with the
 * active flag, timestamp and tags also kept as strings. It has no behavior of its own.
 */
namespace QuabeTix.Backup.Core.Utils
{
    /// <summary>
    /// Define la estructura de componentes de configuracion 
    /// </summary>
    public class components
    {
        public string Path { get; set; }
        public string Name { get; set; }
        public string Hash { get; set; }
        public string BaseLineId { get; set; }
        public string ID { get; set; }
        public string Active { get; set; }
        public string Timestamp { get; set; }
        public string Tags { get; set; }
    }
}
