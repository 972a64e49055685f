/*
 * Update request for a typed list of entities with a plugin ID and work identity, serialized as a
 * data contract through public fields.
 */
using LanvoDor.Common.Base.Schema.Parameters.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Entities.Manager
{
    [DataContract]
    public class UpdateEntityGenericParams<T>
    {
        [DataMember]
        public List<T> Entities;
        [DataMember]
        public string PluginId;
        [DataMember]
        public Guid IdentityWorkID;

        public UpdateEntityGenericParams()
        {
        }

        public UpdateEntityGenericParams(List<T> entities, string pluginId, Guid identityWorkId)
        {
            Entities = entities;
            PluginId = pluginId;
            IdentityWorkID = identityWorkId;
        }

        /// <summary>
        /// This overload takes an untyped list; a List of a derived type is not a
        /// List&lt;object&gt;, so callers must build one.
        /// </summary>
        public UpdateEntityGenericParams(List<object> entities, string pluginId, Guid identityWorkId)
        {
            // Cast<T> plus ToList builds a new typed list and throws InvalidCastException at the
            // first element that is not a T.
            Entities = entities.Cast<T>().ToList();
            PluginId = pluginId;
            IdentityWorkID = identityWorkId;
        }
    }
}
