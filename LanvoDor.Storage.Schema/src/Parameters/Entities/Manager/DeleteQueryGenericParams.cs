/*
 * Delete-by-query request: a Serialize.Linq ExpressionNode holds the expression in serializable
 * form, alongside a plugin ID and a work identity.
 */
using Serialize.Linq.Nodes;
using System;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Entities.Manager
{
    [DataContract]
    public class DeleteQueryGenericParams
    {
        [DataMember]
        public string PluginId;
        [DataMember]
        public Guid IdentityWorkID;

        public DeleteQueryGenericParams()
        {
        }

        public DeleteQueryGenericParams(ExpressionNode strExpresionLambda, string pluginId, Guid identityWorkId)
        {
            PluginId = pluginId;
            // The expression arrives as an already built ExpressionNode and is stored unchanged.
            ExpresionLambda = strExpresionLambda;
            IdentityWorkID = identityWorkId;
        }

        [DataMember]
        public ExpressionNode ExpresionLambda { get; set; }
    }
}
