using System.Runtime.Serialization;

namespace QuabeTix.Backup.Schema
{
    /// <summary>
    /// Values start at 1, so an unset field defaulting to 0 matches neither kind.
    /// </summary>
    [DataContract]
    public enum ConfigurationFileType
    {
        IniFile = 1,
        XmlFile = 2
    }
}
