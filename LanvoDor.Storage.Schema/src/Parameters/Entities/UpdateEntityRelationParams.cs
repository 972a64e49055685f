/*
 * Update request for entities given as strings plus a type string; it only forwards both
 * constructors to BaseEntityRelationParams and adds no members.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Entities
{
    [DataContract]
    public class UpdateEntityRelationParams: BaseEntityRelationParams
    {
        public UpdateEntityRelationParams() : base()
        { }
        public UpdateEntityRelationParams(List<string> listEntityObject, string strTypeObject) : base(listEntityObject,strTypeObject)
        { }
    }
}
