/*
 * Sends HTTP requests through HttpWebRequest and returns the response text. The synchronous
 * CallRestService overloads and their siblings serialize their inputs into one request body and
 * pass it to CallService. CallService sets the method, content type, a 20-minute timeout and the
 * Authorization and TransactionKey headers, then turns service errors into CallRestException
 * through manageWebException. CallServiceAdvancedAsync is a separate path: it encodes key-value
 * parameters as a query string, a JSON object or a form body, and it reports failures in a
 * Response object instead of throwing. The VerifyService overloads probe a URL with a GET and
 * replace any failure with a generic Exception.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

using Newtonsoft.Json;

namespace QuabeTix.Backup.Core.Utils
{
  public class ServiceHelper
  {
    /// <summary>
    /// Shape of the JSON error body a failing service returns; CallService deserializes the web
    /// exception text into it, and Newtonsoft matches property names to keys.
    /// </summary>
    public class ContentHelper
    {
      public string Message { get; set; }
      public int ErrorCode { get; set; }
      public string TransactionID { get; set; }
      public string ServiceException { get; set; }
      public string StackTrace { get; set; }
    }
    /// <summary>
    /// Each non-null argument is serialized to JSON and the results are joined with no separator,
    /// so the arguments {"a":1} and 5 give the body {"a":1}5; the TransactionKey header is sent
    /// empty.
    /// </summary>
    public static string CallRestService(Format restType, RestMethod restConstant, string authorizationHeader, Uri requestUri, params object[] parameters)
    {
      var answer = string.Empty;
      var serializedParameters = new StringBuilder();
      if (parameters != null && parameters.Count() != 0)
      {
        foreach (var param in parameters)
        {
          if (param != null)
          {
            serializedParameters.Append(JsonConvert.SerializeObject(param));
          }
        }
      }

      answer = CallService(restType, restConstant, authorizationHeader, requestUri, serializedParameters.ToString(), "");

      return answer;
    }

    /// <summary>
    /// Unlike the params overload, null entries are serialized too, as the literal null. An empty
    /// Guid key becomes an empty TransactionKey header; any other key is sent in its default string
    /// form.
    /// </summary>
    public static string CallRestService(CallServiceParams serviceParams)
    {
      var answer = string.Empty;
      var serializedParameters = new StringBuilder();
      string transactionId = string.Empty;
      if (serviceParams.Parameters != null && serviceParams.Parameters.Count() != 0)
      {
        foreach (var param in serviceParams.Parameters)
        {
          serializedParameters.Append(JsonConvert.SerializeObject(param));
        }
      }

      if (!serviceParams.TransactionKey.Equals(Guid.Empty))
      {
        transactionId = serviceParams.TransactionKey.ToString();
      }

      answer = CallService(serviceParams.Format, serviceParams.RestMethod, serviceParams.AuthorizationHeader, serviceParams.RequestUri, serializedParameters.ToString(), transactionId);

      return answer;
    }

    /// <summary>
    /// Same body rules as the CallServiceParams overload, but the key is always sent in its string
    /// form, Guid.Empty included.
    /// </summary>
    public static string CallRestServiceTransactions(Format restType, RestMethod restConstant, string authorizationHeader, Uri requestUri, Guid TransactionKey, params object[] parameters)
    {
      var answer = string.Empty;
      var serializedParameters = new StringBuilder();
      if (parameters != null && parameters.Count() != 0)
      {
        foreach (var param in parameters)
        {
          serializedParameters.Append(JsonConvert.SerializeObject(param));
        }
      }

      answer = CallService(restType, restConstant, authorizationHeader, requestUri, serializedParameters.ToString(), TransactionKey.ToString());
      return answer;
    }

    /// <summary>
    /// serviceURL is joined directly with help/operations/ and endPoint, so it must end with a
    /// slash. Any failure, including error statuses that GetResponse raises as WebException, is
    /// replaced by a generic Exception that does not carry the original as its inner exception.
    /// </summary>
    public static void VerifyService(string serviceURL, string endPoint)
    {
      try
      {
        var swaggerHelp = "help/operations/";
        var request = (HttpWebRequest)WebRequest.Create(serviceURL + swaggerHelp + endPoint);
        request.Method = WebRequestMethods.Http.Get;
        using (var response = (HttpWebResponse)request.GetResponse())
        {
        }
      }
      catch (Exception)
      {
        throw new Exception("No existe el servicio ");
      }
    }

    /// <summary>
    /// Returns true only when the status equals expectedStatusCode, and false for any other status
    /// that GetResponse returns normally. Because GetResponse throws for error statuses, those end
    /// in the generic Exception instead of false.
    /// </summary>
    public static bool VerifyService(string serviceURL, HttpStatusCode expectedStatusCode)
    {
      try
      {
        var request = (HttpWebRequest)WebRequest.Create(serviceURL);
        request.Method = WebRequestMethods.Http.Get;
        using (var response = (HttpWebResponse)request.GetResponse())
        {
          if (response.StatusCode == expectedStatusCode)
          {
            return true;
          }
        }
      }
      catch (Exception)
      {
        throw new Exception("No existe el servicio ");
      }

      return false;
    }

    /// <summary>
    /// The caller's string is sent verbatim as the body, with an empty TransactionKey.
    /// </summary>
    public static string callRestServiceSerializedInputParams(Format restType, RestMethod restConstant, string authorizationHeader, Uri requestUri, string serializedParameters)
    {
      var answer = string.Empty;
      answer = CallService(restType, restConstant, authorizationHeader, requestUri, serializedParameters, "");

      return answer;
    }
    /// <summary>
    /// Método que realiza el llamado al servicio sin ningún parámetro.
    /// </summary>
    /// <param name="url">URL del servicio</param>
    /// <returns>Respuesta de Servicio</returns>
    public static string CallRestService(string url, RestMethod restType)
    {
      // No parameters means an empty body and a ContentLength of 0 in CallService; a fresh Guid is
      // generated, so every call carries a distinct TransactionKey.
      var parameters = new CallServiceParams();
      parameters.AuthorizationHeader = string.Empty;
      parameters.Format = Format.JSON;
      parameters.Parameters = new object[]{ };
      parameters.RequestUri = new Uri(url);
      parameters.RestMethod = restType;
      parameters.TransactionKey = Guid.NewGuid();
      return CallRestService(parameters);
    }
    private static string CallService(Format restType, RestMethod restConstant, string authorizationHeader, Uri requestUri, string serializedParameters, string TransactionKey = "")
    {
      var answer = string.Empty;
      try
      {
        var request = (HttpWebRequest)WebRequest.Create(requestUri.OriginalString);

        // The enum member's name becomes the HTTP verb, so RestMethod names must match verbs
        // exactly; for example, a member named POST sends POST.
        request.Method = restConstant.ToString("g");
        request.Timeout = 1200000; //20 minutes for each request
        // resolveContentType yields an empty string for formats other than JSON and XML.
        request.ContentType = resolveContentType(restType);
        var data = 0;

        request.Headers["Authorization"] = authorizationHeader;
        request.Headers["TransactionKey"] = TransactionKey;
        if (!string.IsNullOrEmpty(serializedParameters))
        {
          var dataByte = System.Text.Encoding.UTF8.GetBytes(serializedParameters);
          // ContentLength must be the UTF-8 byte count, not the character count: a body holding
          // one é is one character but two bytes.
          request.ContentLength = dataByte.Length;

          using (var stream = request.GetRequestStream())
          {
            stream.Write(dataByte, 0, dataByte.Length);
            stream.Close();
          }
        }
        else
        {
          request.ContentLength = data;
        }

        // GetResponse throws WebException for error statuses, so only successful responses reach
        // the reader, and their whole body is returned as a string.
        var httpResponse = (HttpWebResponse)request.GetResponse();

        var reader = new StreamReader(httpResponse.GetResponseStream());
        answer = reader.ReadToEnd();
      }
      catch (Exception ex)
      {
        // WebExceptionUtil extracts the response text carried by the exception; when there is any,
        // it is treated as a ContentHelper JSON document.
        var webException = WebExceptionUtil.GetWebExceptionMessage(ex);
        // Captured inside CallService, so the method reported in the exception is CallService
        // itself.
        MethodBase currentMethod = MethodBase.GetCurrentMethod();
        if (!string.IsNullOrEmpty(webException))
        {
          try
          {
            ContentHelper contentHelper = JsonConvert.DeserializeObject<ContentHelper>(webException);
            // manageWebException always throws; the CallRestException it builds is rethrown by the
            // first catch below.
            manageWebException(contentHelper, currentMethod);
            return answer;
          }
          catch (CallRestException e)
          {
            throw e;
          }
          catch
          {
            // Any other failure falls back to a default exception carrying the raw text. This
            // covers text that is not valid ContentHelper JSON and a ServiceException field that
            // fails to deserialize inside manageWebException.
            throw new CallRestException().getDefault(currentMethod, webException);
          }
        }
        // When there is no response text, the full exception string is used as the message.
        throw new CallRestException().getDefault(currentMethod, ex.ToString());
      }
      return answer;
    }

    /// <summary>
    /// Unlike CallService, failures inside the request block are reported in the returned Response
    /// rather than thrown.
    /// </summary>
    public static async Task<Response<string>> CallServiceAdvancedAsync(RequestParams parameters)
    {
      Response<string> response = new Response<string>();
      string stringParameters = "";

      if (parameters.method == RequestMethods.GET)
      {
        string separador = "?";
        foreach (KeyValuePair<string, string> item in parameters.parameters)
        {
          if (parameters.url.Contains(separador)) separador = "&";
          string append = separador + System.Net.WebUtility.UrlEncode(item.Key) + "=" + System.Net.WebUtility.UrlEncode(item.Value);
          // The query is appended to the caller's RequestParams, so reusing that object appends
          // the parameters again.
          parameters.url += append;
        }
        // Replaces every /? in the URL, not only the one added here.
        parameters.url = parameters.url.Replace("/?", "?");
      }
      else if (parameters.method == RequestMethods.POST)
      {
        string separador = "";
        // An empty dictionary still yields {}, so a POST always has a body.
        stringParameters = "{";
        foreach (KeyValuePair<string, string> item in parameters.parameters)
        {
          // Keys and values are JSON-escaped; all values are sent as strings.
          string append = separador + JsonConvert.ToString(item.Key) + ":" + JsonConvert.ToString(item.Value);
          separador = ",";
          stringParameters += append;
        }
        stringParameters += "}";
      }
      else if (parameters.method == RequestMethods.POSTDIRECT)
      {
        // Builds a URL-encoded form body such as a=1&b=2.
        string separador = "";
        foreach (KeyValuePair<string, string> item in parameters.parameters)
        {
          string append = separador + System.Net.WebUtility.UrlEncode(item.Key) + "=" + System.Net.WebUtility.UrlEncode(item.Value);
          separador = "&";
          stringParameters += append;
        }
      }

      // A non-empty preformatted string replaces whatever was built above, for any method.
      if (!string.IsNullOrEmpty(parameters.preFormatedParameters))
      {
        stringParameters = parameters.preFormatedParameters;
      }

      try
      {
        using (var Client = new HttpClient())
        {
          HttpWebRequest request = (HttpWebRequest)WebRequest.Create(parameters.url);

          //Define its request parameter
          request.Method = parameters.method.ToString();
          request.ContentType = parameters.contentType;

          // Starts as the character count and is corrected to the UTF-8 byte count below when the
          // two differ.
          if (!string.IsNullOrEmpty(stringParameters)) request.ContentLength = stringParameters.Length;
          // A timeout of zero or less keeps the HttpWebRequest default.
          if (parameters.requestTimeout > 0) request.Timeout = parameters.requestTimeout;

          foreach (KeyValuePair<string, string> item in parameters.headers)
          {
            request.Headers[item.Key] = item.Value;
          }

          byte[] data = System.Text.Encoding.UTF8.GetBytes(stringParameters);
          if (!string.IsNullOrEmpty(stringParameters) && data.Length != stringParameters.Length) request.ContentLength = data.Length;
          // Every method except GET writes the body, even an empty one, which then sends zero
          // bytes.
          if (parameters.method != RequestMethods.GET)
          {
            using (var stream = request.GetRequestStream())
            {
              await stream.WriteAsync(data, 0, data.Length);
            }
          }

          HttpWebResponse httpResponse = (HttpWebResponse)(await request.GetResponseAsync());
          string sampleString = "";
          // With TXT the body becomes response.data. With FILE it is copied to filePath in
          // 1024-byte chunks and data is not set. Any other type leaves the body unread.
          if (parameters.output.Type == TypeRequestOutput.TXT)
          {
            StreamReader reader = new StreamReader(httpResponse.GetResponseStream());
            sampleString = reader.ReadToEnd();
          }
          else if (parameters.output.Type == TypeRequestOutput.FILE)
          {
            Stream responseStream = httpResponse.GetResponseStream();
            // File.Create overwrites an existing file at filePath.
            Stream fileToSave = File.Create(parameters.output.filePath);
            int count = 0;
            byte[] bytes = new byte[2 * 512];
            int n;
            do
            {
              n = responseStream.Read(bytes, 0, bytes.Length);
              fileToSave.Write(bytes, 0, n);
              count += n;
            }
            while (n > 0);
            if (responseStream != null) responseStream.Close();
            if (fileToSave != null) fileToSave.Close();
          }

          // An empty text body also leaves data unset.
          if (!string.IsNullOrEmpty(sampleString)) response.data = sampleString;
          if (httpResponse != null) httpResponse.Close();
        }
      }
      catch (WebException ex)
      {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("ERROR:" + ex.Message + ". STATUS: " + ex.Status.ToString());

        // Only protocol errors carry a server response, so only then are the status code,
        // description and error body added.
        if (ex.Status == WebExceptionStatus.ProtocolError)
        {
          HttpWebResponse httpResponse = (HttpWebResponse)ex.Response;
          sb.AppendLine(string.Format("Status Code : {0}", httpResponse.StatusCode));
          sb.AppendLine(string.Format("Status Description : {0}", httpResponse.StatusDescription));

          var stream = new StreamReader(httpResponse.GetResponseStream());
          sb.AppendLine(await stream.ReadToEndAsync());
        }
        response.success = false;
        response.messages.Add(new ResponseMessage { type = MessageType.Fail, message = "MensajePendiente: " + sb?.ToString() });
      }
      catch (Exception ex)
      {
        // Non-web failures, including file errors in FILE mode, keep only the exception message.
        response.success = false;
        response.messages.Add(new ResponseMessage { type = MessageType.Fail, message = "MensajePendiente: " + ex.Message });
      }

      return response;
    }

    /// <summary>
    /// Builds and throws a CallRestException from the service error. Generic argument i is paired
    /// with parameter name i; CallService is not generic, so for it the loop adds nothing and
    /// Arguments is empty. The message joins TransactionId, Message and the raw ServiceException
    /// text, which is also deserialized into ServiceExceptionDetail, so text that is not valid JSON
    /// throws here instead.
    /// </summary>
    private static void manageWebException(ContentHelper contentHelper, MethodBase mtd)
    {
      ConcurrentDictionary<string, string> argumentos = new ConcurrentDictionary<string, string>();

      int parameterIndex = 0;
      foreach (var parametro in mtd.GetGenericArguments())
      {
        argumentos.TryAdd(mtd.GetParameters()[parameterIndex].Name.ToString(), JsonConvert.SerializeObject(mtd.GetGenericArguments()[parameterIndex]));
        parameterIndex++;
      }

      CallRestException e = new CallRestException().getDefault(mtd, "TransactionId: " + contentHelper.TransactionID + " \nMessage: " + contentHelper.Message + " \nDetail: " + contentHelper.ServiceException) as CallRestException;
      e.Arguments = argumentos;
      e.StackTraceFromService = contentHelper.StackTrace;
      e.ServiceExceptionDetail = JsonConvert.DeserializeObject<ServiceException>(contentHelper.ServiceException);
      e.TransactionID = contentHelper.TransactionID;
      throw e;
    }

    /// <summary>
    /// Same as the overload above, but for a plain message with no transaction or service details
    /// attached.
    /// </summary>
    private static void manageWebException(string message, MethodBase mtd)
    {
      ConcurrentDictionary<string, string> argumentos = new ConcurrentDictionary<string, string>();

      int parameterIndex = 0;
      foreach (var parametro in mtd.GetGenericArguments())
      {
        argumentos.TryAdd(mtd.GetParameters()[parameterIndex].Name.ToString(), JsonConvert.SerializeObject(mtd.GetGenericArguments()[parameterIndex]));
        parameterIndex++;
      }

      CallRestException e = new CallRestException().getDefault(mtd, message.ToString()) as CallRestException;
      e.Arguments = argumentos;
      throw e;
    }

    /// <summary>
    /// Maps JSON to application/json and XML to application/xml; any other format yields an empty
    /// string.
    /// </summary>
    internal static string resolveContentType(Format restType)
    {
      var tipo = string.Empty;
      switch (restType)
      {
        case Format.JSON:
          tipo = string.Format("{0}/json", "application");
          break;
        case Format.XML:
          tipo = string.Format("{0}/xml", "application");
          break;
      }
      return tipo;
    }
  }
}
