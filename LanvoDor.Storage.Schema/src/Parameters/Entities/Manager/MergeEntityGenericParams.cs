/*
 * Merge request holding a typed entity list, plugin ID and work identity as plain public fields,
 * without data-contract attributes.
 */
using Serialize.Linq.Nodes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanvoDor.Storage.Schema.Parameters.Entities.Manager
{
    public class MergeEntityGenericParams<T>
    {
        public List<T> Entities;
        public string PluginId;
        public Guid IdentityWorkID;

        public MergeEntityGenericParams()
        {
        }

        public MergeEntityGenericParams(List<T> entities, string pluginId, Guid identityworkId)
        {
            Entities = entities;
            PluginId = pluginId;
            IdentityWorkID = identityworkId;
        }

        public MergeEntityGenericParams(List<object> entities, string pluginId, Guid identityworkId)
        {
            // Each element is cast to T into a new list; an element of another type throws
            // InvalidCastException, and a null list throws ArgumentNullException.
            Entities = entities.Cast<T>().ToList();
            PluginId = pluginId;
            IdentityWorkID = identityworkId;
        }
    }
}
