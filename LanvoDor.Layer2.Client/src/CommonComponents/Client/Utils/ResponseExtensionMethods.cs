using System.Diagnostics;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace LanvoDor.CommonComponents.Client.Utils
{
    /// <summary>
    /// Turns HTTP responses from the platform's APIs into typed results, or into exceptions that
    /// carry the server's error details.
    /// </summary>
    public static class ResponseExtensionMethods
    {
        /// <summary>
        /// Transforma la respuesta en un objeto o en caso de algún error se despliega una excepción con la respuesta de la api.
        /// </summary>
        /// <typeparam name="T">Tipo de dato del objeto que se desea obtener.</typeparam>
        /// <param name="response">Respuesta de la solicitud de un api.</param>
        public static T To<T>(this HttpResponseMessage response)
        {
            // This blocks on the read. The body is read before the status check so that a failure
            // can carry the server's message.
            var content = response.Content.ReadAsStringAsync().Result;

            if (response.IsSuccessStatusCode)
            {
                // An empty or "null" body gives default(T) here instead of an error.
                return JsonConvert.DeserializeObject<T>(content);
            }
            else
            {
                throw GetException(content);
            }
        }

        /// <summary>
        /// Transforma la respuesta en un objeto o en caso de algún error se despliega una excepción con la respuesta de la api.
        /// </summary>
        /// <typeparam name="T">Tipo de dato del objeto que se desea obtener.</typeparam>
        /// <param name="response">Respuesta de la solicitud de un api.</param>
        public static async Task<T> ToAsync<T>(this HttpResponseMessage response)
        {
            // The body is read even on success, because both branches need it.
            string content = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<T>(content);
            }
            else
            {
                throw GetException(content);
            }
        }

        /// <summary>
        /// Verifica si la solicitud al api fué exitosa, de lo contrario muestra la excepción lanzada del servidor.
        /// </summary>
        /// <param name="response">Respuesta de la solicitud de un api.</param>
        public static void CheckIfError(this HttpResponseMessage response)
        {
            // The body is read even when the status is a success and the content is then
            // discarded.
            var content = response.Content.ReadAsStringAsync().Result;

            if (!response.IsSuccessStatusCode)
            {
                throw GetException(content);
            }
        }

        /// <summary>
        /// Verifica si la solicitud al api fué exitosa, de lo contrario muestra la excepción lanzada del servidor.
        /// </summary>
        /// <param name="response">Respuesta de la solicitud de un api.</param>
        public static async Task CheckIfErrorAsync(this HttpResponseMessage response)
        {
            var content = await response.Content.ReadAsStringAsync();

            if (!response.IsSuccessStatusCode)
            {
                throw GetException(content);
            }
        }

        /// <summary>
        /// Expects a JSON body with a ServiceException member holding ExceptionMessage, ErrorCode,
        /// Code and ExceptionType. Any other shape falls back to a plain exception.
        /// </summary>
        private static System.Exception GetException(string content)
        {
            try
            {
                // ServiceException is turned back into text and parsed a second time, so the
                // member may arrive either as a nested object or as a JSON string.
                dynamic res = JsonConvert.DeserializeObject<dynamic>(
                    JsonConvert.DeserializeObject<dynamic>(content)
                        .ServiceException.ToString());

                // Each member must exist and convert. A missing field or a non-integer ErrorCode
                // throws, and the catch below handles it.
                return new ApiException(
                    res.ExceptionMessage.ToObject<string>(),
                    res.ErrorCode.ToObject<int>(),
                    res.Code.ToObject<string>(),
                    res.ExceptionType.ToObject<string>());
            }
            catch (System.Exception e)
            {
                // Parse failures are only traced. The caller still gets an exception that holds
                // the raw body.
                Trace.TraceError(e.ToString());

                return new System.Exception(content);
            }
        }
    }
}
