using System;

namespace LanvoDor.Common.Proxy
{
    /// <summary>
    /// Parameters of a REST call; both constructors default to a JSON POST.
    /// </summary>
    public class CallServiceParams
    {
        public RestMethod RestMethod { get; set; }
        public Format Format { get; set; }
        public string AuthorizationHeader { get; set; }
        public Uri RequestUri { get; set; }
        /// <summary>
        /// Sent in the TransactionKey header; Guid.Empty sends an empty value.
        /// </summary>
        public Guid TransactionKey { get; set; }
        public object[] Parameters { get; set; }

        public CallServiceParams()
        {
            Format = Format.JSON;
            RestMethod = RestMethod.POST;
        }

        public CallServiceParams(string authorizationHeader, Uri requestUri, Guid transactionKey, params object[] parameters) : this()
        {
            AuthorizationHeader = authorizationHeader;
            RequestUri = requestUri;
            TransactionKey = transactionKey;
            Parameters = parameters;
        }
    }
}
