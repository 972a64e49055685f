/*
 * Result of a stored procedure call, returned as one string.
 */
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Entities
{
    [DataContract]
    public class ExecuteStoredProcedureResult
    {
        [DataMember]
        public string Result { get; set; }
    }
}
