using LanvoDor.Security.Token.Schema;
using QuabeTix.Backup.Core.Context;
using QuabeTix.Backup.Core.Utils;
using QuabeTix.Backup.Schema;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace QuabeTix.Backup.Core
{
    /// <summary>
    /// Sign-in through the OAuth2 service: the browser is sent to its authorize address, the
    /// code comes back to the one-request HttpServer at the redirect address, and the token
    /// answered for it is kept in the IdentityToken table (BackupContext encrypts it) and
    /// refreshed from there. The service's addresses come from the settings file (Login:*),
    /// encrypted as the other endpoints are.
    /// </summary>
    public class LoginManager : IToken
    {
        private const string NOT_AUTHENTICATED = "No autenticado";
        /// <summary>
        /// Seconds the local listener waits for the browser to come back from the sign-in page.
        /// </summary>
        private const int LOGIN_TIMEOUT_SECONDS = 300;

        private IRepository _repository;
        private ILicensingManager _licensingManager;

        public AccessToken AccessToken { get; set; }

        public LoginManager(IRepository repository, ILicensingManager licensingManager)
        {
            _repository = repository;
            _licensingManager = licensingManager;
        }

        public string GetUsername()
        {
            return GetClaim("name") ?? GetClaim("emails") ?? GetClaim("email") ?? NOT_AUTHENTICATED;
        }

        public string GetUserNameId()
        {
            return AccessToken == null ? string.Empty : AccessToken.IdentityID.ToString();
        }

        public string GetUserAction()
        {
            return AccessToken == null ? "Iniciar sesión" : "Cerrar sesión";
        }

        /// <summary>
        /// Opens the sign-in page in the browser (unless omitsLoginUrl) and waits for the code on
        /// the redirect address; the token is kept only when the license is valid.
        /// </summary>
        public async Task DoLoginOauth2Async(bool omitsLoginUrl = false)
        {
            string redirectUri = GetSetting("Login:RedirectUri");
            HttpServer httpServer = new HttpServer();
            httpServer.Start(redirectUri);

            if (!omitsLoginUrl)
            {
                string loginUrl = GetSetting("Login:AuthorizeEndpoint")
                    + "?response_type=code&client_id=" + Uri.EscapeDataString(GetSetting("Login:ClientId"))
                    + "&redirect_uri=" + Uri.EscapeDataString(redirectUri)
                    + "&scope=" + Uri.EscapeDataString(GetSetting("Login:Scope"));
                Process.Start(new ProcessStartInfo { FileName = loginUrl, UseShellExecute = true });
            }

            Dictionary<string, string> response = await Task.Run(() => httpServer.GetRequestResponse(new[] { "code", "error" }, LOGIN_TIMEOUT_SECONDS));
            if (response.Count == 0)
            {
                await Task.Run(() => httpServer.HttpServerStop());
                throw new Exception("No se obtuvo respuesta en el tiempo esperado, debe solicitar un nuevo inicio de sesión.");
            }

            string message = "Se inició sesión correctamente, puede cerrar esta ventana y volver a la aplicación.";
            try
            {
                if (string.IsNullOrEmpty(response["code"]))
                {
                    throw new Exception("No fue posible iniciar sesión: " + (response["error"] ?? "no se recibió el código de acceso."));
                }

                AccessOauthToken token = await RequestTokenAsync(new Dictionary<string, string>
                {
                    { "grant_type", "authorization_code" },
                    { "code", response["code"] },
                    { "redirect_uri", redirectUri }
                });
                AccessToken accessToken = ToAccessToken(token);

                if (!await Task.Run(() => _licensingManager.ValidateService(accessToken.AuthorizationHeader)))
                {
                    throw new Exception("La licencia ha expirado o ya no es válida.");
                }

                await SaveTokenAsync(token);
                AccessToken = accessToken;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                throw;
            }
            finally
            {
                await Task.Run(() => httpServer.SetHtmlResponse(httpServer.mensajeWeb(message)));
            }
        }

        /// <summary>
        /// Reads the kept token back; an expired one is refreshed with its refresh token and kept
        /// again.
        /// </summary>
        public async Task GetPersistedCredentialsOauth2Async()
        {
            AccessOauthToken token = (await _repository.GetAllAsync<AccessOauthToken>(null)).FirstOrDefault();
            if (token == null || string.IsNullOrEmpty(token.id_token))
            {
                throw new Exception("No hay una sesión guardada, es necesario iniciar sesión.");
            }
            token.recalculateDates();

            if (token.tokenExpiresDate <= DateTime.Now)
            {
                if (token.refreshTokenExpiresDate <= DateTime.Now)
                {
                    throw new Exception("La sesión guardada venció, es necesario iniciar sesión nuevamente.");
                }

                token = await RequestTokenAsync(new Dictionary<string, string>
                {
                    { "grant_type", "refresh_token" },
                    { "refresh_token", token.refresh_token }
                });
                await SaveTokenAsync(token);
            }

            AccessToken = ToAccessToken(token);
        }

        public async Task ValidateToken()
        {
            if (AccessToken == null || AccessToken.IsExpired)
            {
                await GetPersistedCredentialsOauth2Async();
            }
        }

        public async Task<bool> ValidateTokenStatus()
        {
            try
            {
                await ValidateToken();
                return AccessToken != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Ends the session in this process; with deteleDB the local database, and with it the
        /// kept token, is removed too.
        /// </summary>
        public async Task CloseSessionAsync(bool deteleDB)
        {
            AccessToken = null;
            if (deteleDB)
            {
                using (BackupContext context = new BackupContext())
                {
                    await context.Database.EnsureDeletedAsync();
                }
            }
        }

        private string GetClaim(string key)
        {
            return AccessToken?.Claims?.FirstOrDefault(c => c.Key == key)?.Value;
        }

        private static string GetSetting(string key)
        {
            string value = string.IsNullOrEmpty(SettingsUtil.Configuration[key]) ? SettingsUtil.ConfigurationInstall[key].Trim() : SettingsUtil.Configuration[key].Trim();
            return CryptoUtility.DecryptRijndael(value, "");
        }

        private async Task<AccessOauthToken> RequestTokenAsync(Dictionary<string, string> form)
        {
            form.Add("client_id", GetSetting("Login:ClientId"));
            form.Add("scope", GetSetting("Login:Scope"));
            using (HttpClient httpClient = new HttpClient())
            {
                HttpResponseMessage response = await httpClient.PostAsync(GetSetting("Login:TokenEndpoint"), new FormUrlEncodedContent(form));
                string contents = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception("El servicio de inicio de sesión no entregó el token: " + contents);
                }
                AccessOauthToken token = JsonConvert.DeserializeObject<AccessOauthToken>(contents);
                // The lifetimes may come before not_before in the answer.
                token.recalculateDates();
                return token;
            }
        }

        private async Task SaveTokenAsync(AccessOauthToken token)
        {
            if ((await _repository.GetAllAsync<AccessOauthToken>(null)).Any())
            {
                await _repository.UpdateAsync(new List<AccessOauthToken> { token });
            }
            else
            {
                await _repository.AddAsync(new List<AccessOauthToken> { token });
            }
        }

        /// <summary>
        /// The id_token's claims, in the order the token gives them, make the AccessToken the
        /// callers read (IdentityID from oid or sub).
        /// </summary>
        private static AccessToken ToAccessToken(AccessOauthToken token)
        {
            string payload = token.id_token.Split('.')[1].Replace('-', '+').Replace('_', '/');
            payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
            JObject claims = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload)));

            AccessToken accessToken = new AccessToken
            {
                AuthorizationHeader = token.token_type + " " + token.id_token,
                ExpiresOn = token.tokenExpiresDate,
                Claims = claims.Properties()
                    .Select(p => new TokenClaim(p.Name, p.Value is JArray array ? string.Join(",", array.Select(v => v.ToString())) : p.Value.ToString()))
                    .ToList()
            };
            Guid.TryParse(accessToken.Claims.FirstOrDefault(c => c.Key == "oid")?.Value ?? accessToken.Claims.FirstOrDefault(c => c.Key == "sub")?.Value, out Guid identityId);
            accessToken.IdentityID = identityId;
            return accessToken;
        }
    }
}
