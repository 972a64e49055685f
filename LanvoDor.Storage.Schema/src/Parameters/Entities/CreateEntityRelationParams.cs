/*
 * Create-side subtype of BaseEntityRelationParams that adds no members; both constructors only
 * forward to the base, so its fields are the base's fields.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Entities
{
    [DataContract]
    public class CreateEntityRelationParams : BaseEntityRelationParams
    {
        public CreateEntityRelationParams():base() { }

        public CreateEntityRelationParams(List<string> listEntityObject, string strTypeObject):base(listEntityObject, strTypeObject)
        {
        }

    }
}
