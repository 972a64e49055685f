/*
 * Delete request naming entities by a Guid list plus a plugin ID string, on top of
 * IdentityWorkParams.
 */
using LanvoDor.Common.Base.Schema.Parameters.Base;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Entities.Manager
{
    public class DeleteEntityGenericParams : IdentityWorkParams
    {
        public DeleteEntityGenericParams() : base()
        {
            Ids = new List<Guid>();
        }

        public DeleteEntityGenericParams(List<Guid> listEntityGUID, string strTypeObject)
        {
            Ids = new List<Guid>();
            // Ids ends as the caller's list, so a null argument leaves it null, and PluginId stays
            // null until set.
            Ids = listEntityGUID;

        }

        [DataMember]
        public List<Guid> Ids { get; set; }
        [DataMember]
        public string PluginId { get; set; }
    }
}
