using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using LanvoDor.Common.Library.Public;

namespace LanvoDor.Common.Proxy
{
    /// <summary>
    /// Calls the platform's REST services: the parameters go as the body, the answer comes back as
    /// text, and a failed call throws a CallRestException.
    /// </summary>
    public class ServiceHelper
    {
        /// <summary>
        /// The shape of the error body the platform's services send.
        /// </summary>
        public class ContentHelper
        {
            public string Message { get; set; }
            public int ErrorCode { get; set; }
            public string TransactionID { get; set; }
            public string ServiceException { get; set; }
            public string StackTrace { get; set; }
        }

        private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromMinutes(20) };

        public static string CallRestService(Format restType, RestMethod restConstant, string authorizationHeader, Uri requestUri, params object[] parameters)
        {
            return CallService(restType, restConstant, authorizationHeader, requestUri, Serialize(parameters), string.Empty);
        }

        /// <summary>
        /// An empty TransactionKey is sent as an empty header value.
        /// </summary>
        public static string CallRestService(CallServiceParams serviceParams)
        {
            var transactionId = serviceParams.TransactionKey == Guid.Empty ? string.Empty : serviceParams.TransactionKey.ToString();
            return CallService(serviceParams.Format, serviceParams.RestMethod, serviceParams.AuthorizationHeader, serviceParams.RequestUri, Serialize(serviceParams.Parameters), transactionId);
        }

        /// <summary>
        /// The key is always sent, even when it is Guid.Empty.
        /// </summary>
        public static string CallRestServiceTransactions(Format restType, RestMethod restConstant, string authorizationHeader, Uri requestUri, Guid transactionKey, params object[] parameters)
        {
            return CallService(restType, restConstant, authorizationHeader, requestUri, Serialize(parameters), transactionKey.ToString());
        }

        /// <summary>
        /// Each non-null parameter is serialized and the texts are joined, so one parameter is one
        /// JSON body; none gives an empty body.
        /// </summary>
        private static string Serialize(object[] parameters)
        {
            var body = new StringBuilder();
            if (parameters != null)
            {
                foreach (var parameter in parameters)
                {
                    if (parameter != null)
                        body.Append(JsonSerializer.SerializeObject(parameter));
                }
            }
            return body.ToString();
        }

        private static string CallService(Format restType, RestMethod restConstant, string authorizationHeader, Uri requestUri, string body, string transactionKey)
        {
            var method = MethodBase.GetCurrentMethod();
            using (var request = new HttpRequestMessage(ToHttpMethod(restConstant), requestUri))
            {
                request.Headers.TryAddWithoutValidation("Authorization", authorizationHeader ?? string.Empty);
                request.Headers.TryAddWithoutValidation("TransactionKey", transactionKey);
                request.Content = new StringContent(body, Encoding.UTF8);
                request.Content.Headers.ContentType = new MediaTypeHeaderValue(restType == Format.XML ? "application/xml" : "application/json");

                HttpResponseMessage response;
                string answer;
                try
                {
                    response = _client.Send(request);
                    answer = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                }
                catch (Exception ex)
                {
                    throw new CallRestException().getDefault(method, ex);
                }

                using (response)
                {
                    if (!response.IsSuccessStatusCode)
                        throw GetServiceException(method, response, answer);
                }
                return answer;
            }
        }

        /// <summary>
        /// A body in the services' error shape gives its transaction, message and detail; any
        /// other body is kept as the message as it came.
        /// </summary>
        private static CallRestException GetServiceException(MethodBase method, HttpResponseMessage response, string answer)
        {
            ContentHelper content = null;
            try
            {
                content = JsonSerializer.DeserializeObject<ContentHelper>(answer);
            }
            catch
            {
            }

            if (content == null || (content.Message == null && content.TransactionID == null))
            {
                var text = string.IsNullOrEmpty(answer) ? $"{(int)response.StatusCode} {response.ReasonPhrase}" : answer;
                return (CallRestException)new CallRestException().getDefault(method, text);
            }

            var exception = (CallRestException)new CallRestException().getDefault(method,
                "TransactionId: " + content.TransactionID + " \nMessage: " + content.Message + " \nDetail: " + content.ServiceException);
            exception.ErrorCode = content.ErrorCode;
            exception.TransactionID = content.TransactionID;
            exception.StackTraceFromService = content.StackTrace;
            return exception;
        }

        private static HttpMethod ToHttpMethod(RestMethod restMethod)
        {
            switch (restMethod)
            {
                case RestMethod.GET: return HttpMethod.Get;
                case RestMethod.PUT: return HttpMethod.Put;
                case RestMethod.DELETE: return HttpMethod.Delete;
                default: return HttpMethod.Post;
            }
        }
    }
}
