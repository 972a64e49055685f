/*
 * Implements IAPICaller by handing each HTTP verb to ServiceHelper.CallRestServiceTransactions in
 * JSON format. The transaction ID, authorization header and URI pass through unchanged, and the
 * string it returns is returned as is.
 */
using LanvoDor.Common.Proxy;
using System;

namespace LanvoDor.Identity.Client.API_Caller
{
    internal class ServiceHelperCaller : IAPICaller
    {
        public string CallGetService(Guid transactionID, string authorizationHeader, Uri requestUri) {
            // GET sends an explicit null as the parameter list.
            return ServiceHelper.CallRestServiceTransactions(Format.JSON, RestMethod.GET, authorizationHeader, requestUri, transactionID, null);
        }
        /// <summary>
        /// The params array is forwarded as given, so the caller's payload objects become the
        /// request content.
        /// </summary>
        public string CallPostService(Guid transactionID, string autorizationHeader, Uri requestUri, params object[] parameters) {
            return ServiceHelper.CallRestServiceTransactions(Format.JSON, RestMethod.POST, autorizationHeader, requestUri, transactionID, parameters);
        }
        public string CallDeleteService(Guid transactionID, string autorizationHeader, Uri requestUri) {
            // DELETE leaves out the parameters argument altogether, while GET passes null
            // explicitly.
            return ServiceHelper.CallRestServiceTransactions(Format.JSON, RestMethod.DELETE, autorizationHeader, requestUri, transactionID);
        }

        public string CallPutService(Guid transactionID, string autorizationHeader, Uri requestUri, params object[] parameters) {
            return ServiceHelper.CallRestServiceTransactions(Format.JSON, RestMethod.PUT, autorizationHeader, requestUri, transactionID, parameters);
        }
    }
}
