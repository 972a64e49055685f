using System.Runtime.Serialization;

namespace QuabeTix.Backup.Schema
{
    /// <summary>
    /// Stored as numbers starting at 1; renumbering breaks values already saved.
    /// </summary>
    [DataContract]
    public enum InstallationType
    {
        Local = 1,
        Servidor = 2,
        Terminal = 3,
    }
}
