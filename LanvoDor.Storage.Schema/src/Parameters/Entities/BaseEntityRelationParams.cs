/*
 * Request data for entity relation operations: a list of entity objects carried as strings, plus
 * the type name they belong to, on top of IdentityWorkParams.
 */
using LanvoDor.Common.Base.Schema.Parameters.Base;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Entities
{
    [DataContract]
    public class BaseEntityRelationParams : IdentityWorkParams
    {
        public BaseEntityRelationParams()
        {
            this.EntityObjects = new List<string>();
        }

        public BaseEntityRelationParams(List<string> listEntityObject, string strTypeObject)
        {
            EntityObjects = new List<string>();
            // The caller's list itself is stored, not copied, so later changes to it show up here.
            EntityObjects = listEntityObject;
            TypeObject = strTypeObject;
        }

        [DataMember]
        public List<string> EntityObjects { get; set; }

        [DataMember]
        public string TypeObject { get; set; }
    }
}
