/*
 * Data-contract enum of three installation kinds, numbered from one, so zero matches none.
 */
using System.Runtime.Serialization;

namespace QuabeTix.Backup.Schema
{
    [DataContract]
    public enum InstallationType
    {
        [EnumMember]
        Local = 1,
        [EnumMember]
        Servidor = 2,
        [EnumMember]
        Terminal = 3,
    }
}
