/*
 * Holds the inputs for one REST service call: method, payload format, authorization header, target
 * URI, a transaction GUID and the payload objects. Both constructors default to JSON over POST, so
 * callers change RestMethod or Format only when they need something else.
 */
using System;

namespace QuabeTix.Backup.Core.Utils
{
    public class CallServiceParams
    {
        public RestMethod RestMethod { get; set; }
        public Format Format { get; set; }
        public string AuthorizationHeader { get; set; }
        public Uri RequestUri { get; set; }
        public Guid TransactionKey { get; set; }
        public object[] Parameters { get; set; }

        public CallServiceParams()
        {
            this.Format = Format.JSON;
            this.RestMethod = RestMethod.POST;
        }

        /// <summary>
        /// Because parameters is declared params, callers can list payload objects inline, and
        /// passing none gives an empty array. The parameterless constructor leaves Parameters null
        /// instead.
        /// </summary>
        public CallServiceParams(string authorizationHeader, Uri requestUri, Guid transactionKey, params object[] parameters)
        {
            this.Format = Format.JSON;
            this.RestMethod = RestMethod.POST;
            this.AuthorizationHeader = authorizationHeader;
            this.RequestUri = requestUri;
            this.TransactionKey = transactionKey;
            this.Parameters = parameters;
        }
    }
}
