/*
 * Provides shared plumbing for permission service clients: an authorization header, a permission
 * domain and a per-call transaction key. Constructors take the domain either from the
 * "PermissionDomain" configuration value or from the caller. The query helpers turn a filter
 * expression and an identity work ID, plus optional paging, into a QueryParams object, and the
 * expression-node overload first serializes the node to JSON. CallService packs the header, URL,
 * transaction key and payload into CallServiceParams and returns the raw string from
 * ServiceHelper.CallRestService.
 */
using Base = LanvoDor.Common.Base.Schema;
using Serialize.Linq.Nodes;
using System;
using CommonSchema = LanvoDor.Common.Base.Schema;
using LanvoDor.Common.Proxy;
using LanvoDor.Common.Config;
using LanvoDor.Common.Library.Public;

namespace LanvoDor.Security.Permission.Client
{
    public class BasePermissionClient
    {
        /// <summary>
        /// Sent with every request made through CallService, so callers set it before calling.
        /// </summary>
        public Guid TransactionKey;
        /// <summary>
        /// Passed as-is into each CallService request.
        /// </summary>
        internal string authorizationHeader;
        internal string permissionDomain;

        public const string DELETEEMPTYLIST     =   "La lista de elementos a eliminar se encuentra vacía.";
        public const string DELETEELEMENTLIST   =   "La lista de elementos a eliminar contiene identificadores nulos o vacíos.";
        public const string NOIDENTITYWORKID    =   "El ID de la identidad de trabajo no puede ser nulo o vacío";

        public BasePermissionClient(string authorizationHeader)
        {
            this.authorizationHeader = authorizationHeader;
            this.permissionDomain = ConfigManager.GetValue("PermissionDomain");
        }

        public BasePermissionClient(string domain, string authorizationHeader)
        {
            this.authorizationHeader = authorizationHeader;
            this.permissionDomain = domain;
        }

        /// <summary>
        /// Leaves the header and domain null until a caller assigns them.
        /// </summary>
        public BasePermissionClient() {}

        protected CommonSchema.Parameters.Base.QueryParams SetQueryParams(string expression, Guid identityWorkID, CommonSchema.Parameters.Base.PagingParams pagingParams = null)
        {
            CommonSchema.Parameters.Base.QueryParams l_queryParams = new CommonSchema.Parameters.Base.QueryParams(identityWorkID, expression, pagingParams);
            return l_queryParams;
        }
        /// <summary>
        /// Serializes the node to a JSON string and hands it to the string overload, so both
        /// overloads build the same QueryParams shape.
        /// </summary>
        protected CommonSchema.Parameters.Base.QueryParams SetQueryParams(ExpressionNode expressionNode, Guid identityWorkID, CommonSchema.Parameters.Base.PagingParams pagingParams = null)
        {
            return this.SetQueryParams(
                JsonSerializer.SerializeObjectNewtonsoft(expressionNode),
                identityWorkID,
                pagingParams);
        }

        /// <summary>
        /// The payload array is forwarded unchanged, and the response comes back as a string with
        /// no parsing here.
        /// </summary>
        protected string CallService(Uri url, params Object[] objectSend)
        {
            CallServiceParams l_callServiceParams = new CallServiceParams(this.authorizationHeader, url,this.TransactionKey, objectSend);

            return ServiceHelper.CallRestService(l_callServiceParams);
        }
    }
}
