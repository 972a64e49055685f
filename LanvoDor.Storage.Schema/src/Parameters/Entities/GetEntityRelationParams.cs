/*
 * Single-query variant of the entity relation request. It adds a lambda expression string and a
 * SingleValidate flag on top of GetAllEntityRelationParams, whose constructors receive the type,
 * the includes or a source request.
 */
using System;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Entities
{
    [DataContract]
    public class GetEntityRelationParams : GetAllEntityRelationParams
    {
        /// <summary>
        /// Defaults to false, and the parameterless constructor keeps that value.
        /// </summary>
        [DataMember]
        public Boolean SingleValidate = false;

        public GetEntityRelationParams() : base()
        {
        }

        public GetEntityRelationParams(string strExpresionLambda, string strTypeObject, bool? singleValidate = null) : base(strTypeObject)
        {
            ExpresionLambda = strExpresionLambda;
            // The nullable flag becomes true only when it holds true: null gives false, false
            // gives false, true gives true.
            SingleValidate = singleValidate.HasValue && singleValidate.Value;
        }

        public GetEntityRelationParams(string strExpresionLambda, string strTypeObject, string[] typeInclude, bool? singleValidate = null) : base(strTypeObject, typeInclude)
        {
            ExpresionLambda = strExpresionLambda;
            SingleValidate = singleValidate.HasValue && singleValidate.Value;
        }
        public GetEntityRelationParams(string strExpresionLambda, GetAllEntityRelationParams _params, bool? singleValidate = null) : base(_params)
        {
            ExpresionLambda = strExpresionLambda;
            SingleValidate = singleValidate.HasValue && singleValidate.Value;
        }

        [DataMember]
        public string ExpresionLambda { get; set; }
    }
}
