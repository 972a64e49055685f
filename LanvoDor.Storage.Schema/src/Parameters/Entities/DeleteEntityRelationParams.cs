/*
 * Two delete requests over IdentityWorkParams, each with a type name. DeleteEntityRelationParams
 * names entities by a list of GUID strings. DeleteQueryEntityRelationParams names one entity
 * object and a lambda expression kept as text.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using LanvoDor.Common.Base.Schema.Parameters.Base;

namespace LanvoDor.Storage.Schema.Parameters.Entities
{
    public class DeleteEntityRelationParams : IdentityWorkParams
    {
        public DeleteEntityRelationParams() {
            this.EntityGUID = new List<string>();
        }

        public DeleteEntityRelationParams(List<string> listEntityGUID, string strTypeObject) {
            this.EntityGUID = new List<string>();
            // The passed list is stored as is, so a null argument leaves EntityGUID null.
            this.EntityGUID = listEntityGUID;
            this.TypeObject = strTypeObject;
        }

        [DataMember]
        public List<string> EntityGUID { get; set; }

        [DataMember]
        public string TypeObject { get; set; }
    }

    public class DeleteQueryEntityRelationParams : IdentityWorkParams
    {
        /// <summary>
        /// Leaves all three strings null until they are set.
        /// </summary>
        public DeleteQueryEntityRelationParams()
        {
        }

        public DeleteQueryEntityRelationParams(string entityObject, string strTypeObject, string strExpresionLambda)
        {
            this.EntityObject = entityObject;
            this.TypeObject = strTypeObject;
            this.ExpresionLambda = strExpresionLambda;
        }

        /// <summary>
        /// Holds the expression as a string rather than a compiled expression.
        /// </summary>
        [DataMember]
        public string ExpresionLambda { get; set; }

        [DataMember]
        public string TypeObject { get; set; }
        
        [DataMember]
        public string EntityObject { get; set; }
    }    
}
