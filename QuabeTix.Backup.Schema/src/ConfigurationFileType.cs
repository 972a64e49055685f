using System.Runtime.Serialization;

namespace QuabeTix.Backup.Schema
{
    /// <summary>
    /// Values start at 1, so an unset field defaulting to 0 matches neither kind.
    /// </summary>
    [DataContract]
    public enum ConfigurationFileType
    {
        [EnumMember]
        IniFile = 1,
        [EnumMember]
        XmlFile = 2,
        // The product constants' names: configuration.ini and the .properties files are read
        // as key=value lines, the .config files as XML.
        INI = IniFile,
        PROPERTIES = IniFile,
        CONFIG = XmlFile
    }
}
