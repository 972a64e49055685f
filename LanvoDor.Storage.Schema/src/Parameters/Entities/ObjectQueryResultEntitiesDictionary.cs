/*
 * Result message mapping entity Guids to string values, wrapped in a data contract.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Entities
{
    [DataContract]
    public class ObjectQueryResultEntitiesDictionary
    {
        public ObjectQueryResultEntitiesDictionary()
        {
           
            ResultEntities = new Dictionary<Guid, string>();
        }

        public ObjectQueryResultEntitiesDictionary(Dictionary<Guid, string> listResultEntities)
        {
            
            ResultEntities = new Dictionary<Guid, string>();
            // The caller's dictionary replaces the empty one just made, so it is shared rather
            // than copied, and null stays null.
            ResultEntities = listResultEntities;
        }

        [DataMember]
        public Dictionary<System.Guid, string> ResultEntities { get; set; }
    }
}
