/*
 * Request to count entities of one type string, optionally filtered by a lambda expression held as
 * text.
 */
using System.Runtime.Serialization;
using LanvoDor.Common.Base.Schema.Parameters.Base;

namespace LanvoDor.Storage.Schema.Parameters.Entities
{
    [DataContract]
    public class GetCountEntitiesParams : IdentityWorkParams
    {
        /// <summary>
        /// There is no parameterless constructor, and an omitted expression becomes an empty string
        /// rather than null.
        /// </summary>
        public GetCountEntitiesParams(string typeObject, string expLambda = "")
        {
            ExpressionLambda = expLambda; 
            TypeObject = typeObject; 
        }

        public GetCountEntitiesParams(GetCountEntitiesParams _params)
        {
            TypeObject = _params.TypeObject;
            ExpressionLambda = _params.ExpressionLambda;
        }

        [DataMember]
        public string ExpressionLambda { get; set; }

        [DataMember]
        public string TypeObject { get; set; }
    }
}
