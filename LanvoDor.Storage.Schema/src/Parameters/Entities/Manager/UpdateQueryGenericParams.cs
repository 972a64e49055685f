/*
 * Carries one entity of type T together with a serialized ExpressionNode, a plugin ID and a work
 * identity for an update-by-query call.
 */
using Serialize.Linq.Nodes;
using System;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Entities.Manager
{
    [DataContract]
    public class UpdateQueryGenericParams<T>
    {
        [DataMember]
        public T Entity ;
        [DataMember]
        public string PluginId;
        [DataMember]
        public Guid IdentityWorkID;

        public UpdateQueryGenericParams()
        {
        }

        public UpdateQueryGenericParams(T entity, ExpressionNode strExpresionLambda, string pluginId, Guid identityWorkId)
        {
            // All four arguments are stored as given, with no null checks and no conversion of the
            // expression.
            Entity = entity;
            PluginId = pluginId;
            ExpresionLambda = strExpresionLambda;
            IdentityWorkID = identityWorkId;
        }

        [DataMember]
        public ExpressionNode ExpresionLambda { get; set; }
    }
}
