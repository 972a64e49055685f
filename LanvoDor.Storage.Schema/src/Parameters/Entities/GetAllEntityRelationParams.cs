/*
 * Request to read all entities of one type, optionally naming related entities to include; the
 * constructors set the type alone, the type plus includes, or copy another instance.
 */
using LanvoDor.Common.Base.Schema.Parameters.Base;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Entities
{
    [DataContract]
    public class GetAllEntityRelationParams : IdentityWorkParams
    {
        public GetAllEntityRelationParams() { }

        public GetAllEntityRelationParams(string strTypeObject)
        {
            this.TypeObject = strTypeObject;
        }

        /// <summary>
        /// A call with only a type binds to the one-argument constructor; in both cases
        /// EntityIncludes stays null.
        /// </summary>
        public GetAllEntityRelationParams(string strTypeObject,string[] includes=null)
        {
            this.TypeObject = strTypeObject;
            this.EntityIncludes = includes == null ? null : includes;
        }

        public GetAllEntityRelationParams(GetAllEntityRelationParams _params)
        {
            // Copies the array reference, so both instances share one includes array; a null
            // argument throws.
            this.TypeObject = _params.TypeObject;
            this.EntityIncludes = _params.EntityIncludes;
        }

        [DataMember]
        public string TypeObject { get; set; }

        [DataMember]
        public string[] EntityIncludes { get; set; }
    }
}
