/*
 * Sends an email alert by posting a JSON payload to a mail endpoint read from configuration, and
 * records the outcome. It first refreshes the persisted OAuth2 credentials, fetches license data
 * through consumingEndpoint and decrypts the endpoint URL. It then posts the destination, subject,
 * body, table and template together with the authorization header. Failures inside the try are
 * tracked and rethrown, and timing and the success flag are reported in the finally block.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using QuabeTix.Backup.Core.Utils;
using QuabeTix.Backup.Schema;
using Newtonsoft.Json;

namespace QuabeTix.Backup.Core
{
    public partial class AWSManager : IAWSManager
    {
        public async Task SendEmailAlerts(
            string emailDestination,
            string header,
            string text,
            string dataTable,
            string template)
        {
            // Credentials must be loaded before _token.AccessToken is read below, because it
            // supplies the identity id, the authorization header and the claims.
            await _token.GetPersistedCredentialsOauth2Async();
            var credentials = await this.consumingEndpoint(_token.AccessToken.IdentityID);

            var success = false;
            var startTime = DateTime.UtcNow;
            var timer = Stopwatch.StartNew();
            // The primary configuration wins, and the install configuration is used only when the
            // primary value is null or empty.
            var url = string.IsNullOrEmpty(SettingsUtil.Configuration["AWS:SendMail"])
                    ? SettingsUtil.ConfigurationInstall["AWS:SendMail"].Trim()
                    : SettingsUtil.Configuration["AWS:SendMail"].Trim();
            var actionUrl = CryptoUtility.DecryptRijndael(url, "");

            var httpCliente = new HttpClient();
            try
            {
                string correoElectronico = emailDestination;
                // The licenseId from this deserialized result becomes IdLicencia, with an empty
                // string when it is null.
                var data = JsonConvert.DeserializeObject<Credentials>(credentials.ToString());
                string licenseId = _token.AccessToken.Claims[5].Value;

                var request = new
                {
                    IdLicencia = data.licenseId ?? string.Empty,
                    Token = _token.AccessToken.AuthorizationHeader,
                    CorreoElectronico = correoElectronico,
                    Asunto = header,
                    Cuerpo = text,
                    Tabla = dataTable,
                    Template = template
                };

                var jsonString = JsonConvert.SerializeObject(request);
                var contenido = new StringContent(jsonString, Encoding.UTF8, "application/json");
                var send = await httpCliente.PostAsync(actionUrl, contenido);
                var responsa = await send.Content.ReadAsStringAsync();

                // Success is judged by whether the response body contains the text "200", not by
                // the HTTP status code.
                if (!responsa.Contains("200"))
                {
                    throw new Exception("Error al envíar el correo.");
                }

                // This is set only after the check passes, so the finally block reports failure
                // for any exception above.
                success = true;
            }
            catch (Exception ex)
            {
                _trackingUtil.TrackException(ex);
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Exception, ex.Message, ex.ToString()));
                throw ex;
            }
            finally
            {
                timer.Stop();
                // This runs whether or not the post succeeded, and it reports the elapsed time and
                // the success flag against the decrypted URL.
                _trackingUtil.TrackRequest(timer,
                success,
                startTime,
                actionUrl,
                ExtensionClass.GetMethodName(),
                null);
            }
        }
    }
}
