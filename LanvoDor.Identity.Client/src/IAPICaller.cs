/*
 * Abstracts REST calls by verb: each takes a transaction ID, authorization header and URI and
 * returns the raw response string, and POST and PUT also accept payload objects.
 */
using System;

namespace LanvoDor.Identity.Client
{
    public interface IAPICaller
    {
        string CallPostService(Guid tranactionID, string autorizationHeader, Uri requestUri, params object[] parameters);
        string CallPutService(Guid transactionID, string autorizationHeader, Uri requestUri, params object[] parameters);
        string CallGetService(Guid transactionID, string authorizationHeader, Uri requestUri);
        string CallDeleteService(Guid transactionID, string authorizationHeader, Uri requestUri);
    }
}
