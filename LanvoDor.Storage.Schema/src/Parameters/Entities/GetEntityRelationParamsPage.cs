/*
 * Paged counterpart of GetEntityRelationParams: on top of GetAllEntityRelationParamsPage it adds a
 * lambda expression string and a SingleValidate flag.
 */
using LanvoDor.Common.Base.Schema.Parameters.Base;
using System;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Entities
{
    public class GetEntityRelationParamsPage : GetAllEntityRelationParamsPage
    {
        [DataMember]
        public Boolean SingleValidate = false;

        public GetEntityRelationParamsPage() : base()
        {
        }

        /// <summary>
        /// Only the type string reaches the base, so paging stays 0, includes stay null and
        /// ordering starts empty.
        /// </summary>
        public GetEntityRelationParamsPage(string strExpresionLambda, string strTypeObject, bool? singleValidate = null) : base(strTypeObject)
        {
            ExpresionLambda = strExpresionLambda;
            // Null collapses to false, so SingleValidate is true only when true is passed.
            SingleValidate = singleValidate.HasValue && singleValidate.Value;
        }

        public GetEntityRelationParamsPage(string strExpresionLambda, string strTypeObject, string[] typeInclude ,  bool? singleValidate = null) : base(strTypeObject,typeInclude)
        {
            ExpresionLambda = strExpresionLambda;
            SingleValidate = singleValidate.HasValue && singleValidate.Value;
        }

        /// <summary>
        /// The base copy constructor carries over type, includes, paging and ordering from _params
        /// before the expression and flag are set.
        /// </summary>
        public GetEntityRelationParamsPage(string strExpresionLambda,  GetAllEntityRelationParamsPage _params, bool? singleValidate = null) : base(_params)
        {
            ExpresionLambda = strExpresionLambda;
            SingleValidate = singleValidate.HasValue && singleValidate.Value;
        }

        [DataMember]
        public string ExpresionLambda { get; set; }
    }
}
