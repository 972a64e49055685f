/*
 * Update-by-query request in text form: the entity, its type name and the lambda expression all
 * travel as strings on top of IdentityWorkParams.
 */
using LanvoDor.Common.Base.Schema.Parameters.Base;
using System;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Entities
{
    public class UpdateQueryRequestParams : IdentityWorkParams
    {
        public UpdateQueryRequestParams() : base()
        { }

        /// <summary>
        /// This overload does not touch IdentityWorkID; the next one assigns it after the base
        /// constructor.
        /// </summary>
        public UpdateQueryRequestParams(string entityObject, string strTypeObject, string strExpresionLambda) : base()
        {
            EntityObject = entityObject;
            TypeObject = strTypeObject;
            ExpresionLambda = strExpresionLambda;
        }

        public UpdateQueryRequestParams(string entityObject, string strTypeObject, string strExpresionLambda,Guid identityWorkID) : base()
        {
            EntityObject = entityObject;
            TypeObject = strTypeObject;
            ExpresionLambda = strExpresionLambda;
            IdentityWorkID = identityWorkID;
        }

        /// <summary>
        /// The expression is kept as a string here, unlike the ExpressionNode used by the generic
        /// query requests.
        /// </summary>
        [DataMember]
        public string ExpresionLambda { get; set; }

        [DataMember]
        public string EntityObject { get; set; }

        [DataMember]
        public string TypeObject { get; set; }
    }
}
