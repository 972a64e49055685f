/*
 * Generic create request carrying a typed list of entities, a plugin ID string and a work identity
 * as public data-member fields.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Entities.Manager
{
    [DataContract]
    public class CreateEntityGenericParams<T>
    {
        [DataMember]
        public List<T> Entities;
        [DataMember]
        public string PluginId;
        [DataMember]
        public Guid IdentityWorkID;

        public CreateEntityGenericParams()
        {
        }

        public CreateEntityGenericParams(List<T> entities, string pluginId, Guid identityworkId)
        {
            // The list is stored as given, neither copied nor checked for null.
            Entities = entities;
            PluginId = pluginId;
            IdentityWorkID = identityworkId;
        }
    }

}
