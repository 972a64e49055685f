/*
 * Request to run a stored procedure: NameStorage names it, all of its parameters travel together
 * in one string, and a type name goes with them.
 */
using LanvoDor.Common.Base.Schema.Parameters.Base;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Entities
{
    [DataContract]
    public class ExecuteStoredProcedureParams : IdentityWorkParams
    {
        [DataMember]
        public string Parameters { get; set; }

        [DataMember]
        public string NameStorage { get; set; }

        [DataMember]
        public string TypeObject { get; set; }
    }
}
