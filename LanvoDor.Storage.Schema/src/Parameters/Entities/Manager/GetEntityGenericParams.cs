/*
 * Defines two paged query requests built on GetAllEntityRelationParamsPage. GetEntityGenericParams
 * keeps its filter as a serializable Serialize.Linq ExpressionNode, while
 * GetEntityGenericParams2<T> holds a typed Expression<Func<T, bool>>. Each takes a type string
 * with optional includes, or an existing page request. Every constructor of the generic one comes
 * in a typed-lambda version and an ExpressionNode version. The node versions convert the node to a
 * typed lambda before storing it, so both paths leave the same kind of value in ExpresionLambda.
 */
using Serialize.Linq.Nodes;
using System;
using System.Runtime.Serialization;
using System.Linq.Expressions;

namespace LanvoDor.Storage.Schema.Parameters.Entities.Manager
{
    [DataContract]
    public class GetEntityGenericParams : GetAllEntityRelationParamsPage
    {
        /// <summary>
        /// Unlike the relation requests, this flag is a plain bool defaulting to false and is
        /// passed through unchanged.
        /// </summary>
        [DataMember]
        public bool SingleValidate = false;

        public GetEntityGenericParams() : base()
        {
        }

        public GetEntityGenericParams(ExpressionNode strExpresionLambda, string strTypeObject, Guid identityWorkID, bool singleValidate = false) : base(strTypeObject)
        {
            ExpresionLambda = strExpresionLambda; 
            // IdentityWorkID is an inherited member, set after the base constructor has filled the
            // type string and ordering list.
            IdentityWorkID = identityWorkID;
            SingleValidate = singleValidate;
        }

        public GetEntityGenericParams(ExpressionNode strExpresionLambda, string strTypeObject, string[] typeInclude, Guid identityWorkID, bool singleValidate = false) : base(strTypeObject, typeInclude)
        {
            ExpresionLambda = strExpresionLambda;
            IdentityWorkID = identityWorkID;
            SingleValidate = singleValidate;
        }

        /// <summary>
        /// The base copy constructor brings over type, includes, paging and ordering; the work
        /// identity comes from the separate argument, not from _params.
        /// </summary>
        public GetEntityGenericParams(ExpressionNode expresionLambda, GetAllEntityRelationParamsPage _params, Guid identityWorkID, bool singleValidate = false) : base(_params)
        {
            ExpresionLambda = expresionLambda;
            IdentityWorkID = identityWorkID;
            SingleValidate = singleValidate;
        }


        [DataMember]
        public ExpressionNode ExpresionLambda { get; set; }

    }


    [DataContract]
    public class GetEntityGenericParams2<T> : GetAllEntityRelationParamsPage
    {
        [DataMember]
        public bool SingleValidate = false;

        public GetEntityGenericParams2() : base()
        {
        }

        public GetEntityGenericParams2(Expression<Func<T, bool>> strExpresionLambda, string strTypeObject, Guid identityWorkID, bool singleValidate = false) : base(strTypeObject)
        {
            // The typed lambda is stored directly, without conversion.
            ExpresionLambda = strExpresionLambda; 
            IdentityWorkID = identityWorkID ;
            SingleValidate = singleValidate;
        }

        public GetEntityGenericParams2(ExpressionNode strExpresionLambda, string strTypeObject, Guid identityWorkID, bool singleValidate = false) : base(strTypeObject)
        {
            // ToBooleanExpression<T> rebuilds a typed Func<T, bool> expression from the serialized
            // node, so the stored value is the same kind the typed constructors store.
            ExpresionLambda = strExpresionLambda.ToBooleanExpression<T>();
            IdentityWorkID = identityWorkID;
            SingleValidate = singleValidate;
        }

        public GetEntityGenericParams2(Expression<Func<T, bool>> strExpresionLambda, string strTypeObject, string[] typeInclude, Guid identityWorkID, bool singleValidate = false) : base(strTypeObject, typeInclude)
        {
            ExpresionLambda = strExpresionLambda;
            IdentityWorkID = identityWorkID;
            SingleValidate = singleValidate;
        }

        public GetEntityGenericParams2(ExpressionNode strExpresionLambda, string strTypeObject, string[] typeInclude, Guid identityWorkID, bool singleValidate = false) : base(strTypeObject, typeInclude)
        {
            // Same conversion as the single-type overload, with includes forwarded to the base.
            ExpresionLambda = strExpresionLambda.ToBooleanExpression<T>(); 
            IdentityWorkID = identityWorkID;
            SingleValidate = singleValidate;
        }

        public GetEntityGenericParams2(Expression<Func<T, bool>> expresionLambda, GetAllEntityRelationParamsPage _params, Guid identityWorkID, bool singleValidate = false) : base(_params)
        {
            ExpresionLambda = expresionLambda;
            IdentityWorkID = identityWorkID;
            SingleValidate = singleValidate;
        }

        public GetEntityGenericParams2(ExpressionNode expresionLambda, GetAllEntityRelationParamsPage _params, Guid identityWorkID, bool singleValidate = false) : base(_params)
        {
            // Conversion happens after the base copy constructor has taken type, includes, paging
            // and ordering from _params.
            ExpresionLambda = expresionLambda.ToBooleanExpression<T>();
            IdentityWorkID = identityWorkID;
            SingleValidate = singleValidate;
        }

        /// <summary>
        /// Only the typed expression is kept; no ExpressionNode form survives construction.
        /// </summary>
        [DataMember]
        public Expression<Func<T, bool>> ExpresionLambda { get; set; }

    }
}
