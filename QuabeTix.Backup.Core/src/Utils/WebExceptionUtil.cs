/*
 * Turns an exception into text for error reporting. A WebException that carries a response yields
 * the raw body the server sent, and any other exception is serialized to JSON with Json.NET.
 */
using System;
using System.Net;
using System.Text;
using System.IO;
using Newtonsoft.Json;

namespace QuabeTix.Backup.Core.Utils
{
    public class WebExceptionUtil
    {
        public static string GetWebExceptionMessage(Exception ex)
        {
            StringBuilder stringBuilder = new StringBuilder();

            if (ex is WebException)
            {
                WebException webEx = (WebException)ex;

                // A WebException without a response, such as a timeout or a name-resolution
                // failure, produces an empty string.
                if (webEx.Response != null)
                {

                    // The response is disposed once its body has been read in full.
                    using (HttpWebResponse errorResponse = (HttpWebResponse)webEx.Response)
                    {
                        using (StreamReader streamReader = new StreamReader(errorResponse.GetResponseStream()))
                        {
                            stringBuilder.Append(streamReader.ReadToEnd());
                        }
                    }
                }
            }
            else
            {
                stringBuilder.Append(JsonConvert.SerializeObject(ex));
            }

            return stringBuilder.ToString();
        }
    }
}
