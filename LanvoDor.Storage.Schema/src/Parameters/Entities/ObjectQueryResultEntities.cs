/*
 * Result message holding entities as a list of strings.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Entities
{
    [DataContract]
    public class ObjectQueryResultEntities
    {
        public ObjectQueryResultEntities()
        {
            ResultEntities = new List<string>();
        }

        public ObjectQueryResultEntities(List<string> listResultEntities)
        {
            ResultEntities = new List<string>();
            // The caller's list replaces the empty one, so a null argument leaves ResultEntities
            // null.
            ResultEntities = listResultEntities;
        }

        [DataMember]
        public List<string> ResultEntities { get; set; }
    }
}
