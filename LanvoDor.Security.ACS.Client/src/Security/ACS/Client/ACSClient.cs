using LanvoDor.Security.ACS.Client.Schema.Entities;
using LanvoDor.Security.ACS.ManageException;
using LanvoDor.Session.Schema;
using System;
using System.Net;
using System.Reflection;
using LanvoDor.Security.Token.Schema;
using LanvoDor.Common.Proxy;
using LanvoDor.Common.Library.Public;
using LanvoDor.Common.Library.Public.Cache;

namespace LanvoDor.Security.ACS.Client
{
    /// <summary>
    /// Define el cliente a utilizar por el programador para acceder a los servicios de Britevex Auth
    /// </summary>
    public class ACSClient:BaseAuthClient
    {
        #region Variables con el contenido de los mensajes de error
            private const string TOKENIDNOTGUID = "El Id del token debe de ser un Guid válido";        
        #endregion
        #region Definición de los EndPoints de los servicios usados por ACS

            private const string LOGINUSERENDPOINT = "LoginUser";           
            private const string LOGINSERVICEENDPOINT = "LoginService";
            private const string VALIDATETOKENENDPOINT = "ValidateToken";            
            private const string RELEASESESSIONENDPOINT = "Session/Release";                    
            #endregion

        #region Campos Públicos

            /// <summary>
            /// Inicializa una instancia del cliente del sistema de autenticación ACS
            /// </summary>
            /// <param name="_initialParams">Parámetros de inicialización definidos por la clase InitialParams</param>
            [Obsolete("Se deja por compatiblidad, pero ya no es necesario inicializar este cliente con un InitalParams, no tendrá algún efecto especial usar este constructor")]
           public ACSClient(InitialParams _initialParams)
            {
            }

            /// <summary>
            /// Inicializa una instancia del cliente del sistema de autenticación ACS obteniendo el endpoint de la API en base al archivo de configuración
            /// </summary>
            public ACSClient()
            {

            }
            

            /// <summary>
            /// Inicializa una instancia del cliente del sistema de autenticación ACS indicando el endpoint de la API
            /// </summary>
            /// <param name="authUri">Uri de acceso</param>
            public ACSClient(string authUri):base(authUri)
            {

            }
            #endregion

        #region Variables relacionadas al cache de memoria

            private static readonly TimeSpan _defaultCacheTime = TimeSpan.FromMinutes(30);
            private static readonly ICache _memoryCacheManager;

        #endregion

        #region Constructores

            
        /// <summary>
        /// Constructor estático de la clase ACSClient
        /// </summary>
        static ACSClient()
            {
            // A single cache instance is shared by every ACSClient, so a token cached by one
            // client can be reused by another.
            _memoryCacheManager = CacheManagerFactory.GetInstance();        
            }

        #endregion

        #region Métodos públicos para las identidades USER        
            /// <summary>
            /// Realiza el proceso de Login de un usuario de diferentes formas
            /// </summary>
            /// <param name="userCrendetial">Credencial del usuario a iniciar sesión</param>
            /// <param name="clientInfo">Información adicional que se manda a ACS cómo tener acceso desde cuál IP el usuario está accesando, Esta información quedará guardada en ACSLogs</param>
            /// <returns>Resultado del login</returns>
            public LoginResult Login(UserCredential userCrendetial, ClientInformation clientInfo = null)
            {
                // This check comes first so a missing credential fails before any request is
                // built.
                if (userCrendetial == null)
                    throw new ArgumentNullException("UserCredential");

                var loginParams = new LoginUserParams(userCrendetial) { ClientInformation = clientInfo };
                return LoginUser(loginParams);

            }
         
            
        /// <summary>
        /// Ejecuta el proceso de Login con los parámetros definidos en el objeto LoginParams
        /// </summary>
        /// <param name="loginUserParams">Objeto que contiene los parámetros del Login</param>
        /// <returns>Objero que contiene el resultado del Login</returns>        
        private LoginResult LoginUser(LoginUserParams loginUserParams)
            {
                LoginResult paramsResult = null;
                paramsResult = CallLoginUserAPI(loginUserParams);
            return paramsResult;     
            }


            private LoginResult CallLoginUserAPI(LoginUserParams loginUserParams)
            {
                LoginResult result;
                // The Authorization header is empty because a login call has no token yet.
                var _params = new CallServiceParams(
                        "",
                        new Uri($"{_acsServiceUri}{LOGINUSERENDPOINT}"),
                        Guid.NewGuid(),
                        loginUserParams
                    );
                string jsonResult = ServiceHelper.CallRestService(_params);
                result = JsonSerializer.DeserializeObject<LoginResult>(jsonResult);
            return result;
            }
       /// <summary>
       /// Realiza el proceso de Login de una identidad User y obtiene solamente el encabezado de Autorization
       /// </summary>
       /// <param name="userCredential">Credenciales del usuario a realiza rel login</param>
       /// <param name="clientInfo">Información adicional que se manda a ACS cómo tener acceso desde cuál IP el usuario está accesando, Esta información quedará guardada en ACSLogs</param>
       /// <returns>Header Authorization</returns>
        public string GetAuthorizationHeader(UserCredential userCredential, ClientInformation clientInfo = null)
        {
            return Login(userCredential, clientInfo).AccessToken.AuthorizationHeader;
        }

        #endregion

        #region Métodos públicos para las identidades Service
        /// <summary>
        /// Realiza el proceso de Login de una identidad service y usa un caché para mejorar el tiempo de respuesta
        /// </summary>
        /// <param name="serviceCredential">Credenciales de acceso de una identidad service</param>
        /// <returns>Información del proceso de login</returns>
        public LoginResult Login(ServiceCredential serviceCredential)
        {
            if (serviceCredential == null)
                throw new ArgumentNullException("ServiceCredential");

            var loginParams = new LoginServiceParams() { ServiceCredential = serviceCredential };
            return LoginService(loginParams);
        }


        /// <summary>
        /// Método privado que realiza el proceso de Login con parámetros definidos en un LoginParams, por medio de este método
        /// se usa siempre el cache de memoria para tener un mejor tiempo de respuesta
        /// </summary>
        /// <param name="loginServiceParams">Parámetros con los cuáles se acualiza el login</param>
        /// <returns>Resultado del login</returns>
        private LoginResult LoginService(LoginServiceParams loginServiceParams)
        {

            LoginResult paramsResult = null;
            // The key includes both name and password. A changed password therefore misses the old
            // entry and triggers a new login. For example, name "svc" with password "p" gives
            // "CACHEsvc_p".
            var cacheKeyToken = $"CACHE{loginServiceParams.ServiceCredential.Name}_{loginServiceParams.ServiceCredential.Password}";

            // A null result means the key was never stored or the cache has already dropped it
            // after its expiry time.
            var cacheToken = _memoryCacheManager.Get(cacheKeyToken);
            //Si no existe el token en cache se pide uno nuevo
            if (cacheToken == null)
            {
                // A fresh login result is cached right away so later calls with the same
                // credential skip the service.
                paramsResult = CallLoginServiceAPI(loginServiceParams);
                AddTokenToCache(cacheKeyToken, paramsResult);
            }                      
            else
            {
                //De lo contrario se extra el resultado de cache
                paramsResult = JsonSerializer.DeserializeObject<LoginResult>(cacheToken.Value.ToString());
                //Comprueba si el token está vencido
                if (DateTime.UtcNow > paramsResult.AccessToken.ExpiresOn.ToUniversalTime())
                {
                    //De ser así pide uno nuevo
                    paramsResult = CallLoginServiceAPI(loginServiceParams);
                    // An expired token is replaced under the same key, which resets its cache
                    // lifetime.
                    AddTokenToCache(cacheKeyToken, paramsResult);
                }

            }
            
            return paramsResult;
        }
        /// <summary>
        /// Obtiene el encabezado de Authorization de una identidad service de forma sincronica por medio de sus credenciales
        /// </summary>
        /// <param name="serviceCredential">Credecial del servicio a buscar</param>
        /// <returns>Encabezado de Authorization</returns>
        public string GetAuthorizationHeader(ServiceCredential serviceCredential)
        {

            return Login(serviceCredential).AccessToken.AuthorizationHeader;
        }

        #endregion

        #region Métodos públicos que trabajan con dos tipos de identidades User y Service
            /// <summary>
            /// Realiza el proceso de Login indicando el nombre del usuario o servicio por medio de sus credenciales de acceso
            /// </summary>
            /// <param name="userName">Nombre del usuario con el que se desea realizar el login</param>
            /// <param name="pasword">Contraseña de acceso</param>
            /// <param name="loginTypeEnum">Indica si el Login es para un User o Service</param>
            /// <returns></returns>
            public LoginResult Login(string userName, string pasword, LoginType.LoginTypeEnum loginTypeEnum)
            {
                // Any value other than ServiceCredential is treated as a user login.
                if (loginTypeEnum == LoginType.LoginTypeEnum.ServiceCredential)
                {
                    var serviceCredential = new ServiceCredential();
                    serviceCredential.Name = userName;
                    serviceCredential.Password = pasword;
                    return this.Login(serviceCredential);
                }
                else
                {
                    var userCredential = new UserCredential();
                    userCredential.Name = userName;
                    userCredential.Password = pasword;
                    return this.Login(userCredential);
                }
            }

            /// <summary>
            /// Obtiene el parámetro de autorization  sincrona o asíncronamente de una identidad por medio de sus credenciales
            /// </summary>
            /// <param name="userName">Nombre del usuario a buscar</param>
            /// <param name="pasword">Contraseña del usuario a buscar</param>
            /// <param name="loginTypeEnum">Si el login es para una empresa o usuario</param>
            /// <returns>Encabezado de autorización</returns>
            public string GetAuthorizationHeader(string userName, string pasword, LoginType.LoginTypeEnum loginTypeEnum)
            {

                // This throws if the login result has no AccessToken.
                return this.Login(userName, pasword, loginTypeEnum).AccessToken.AuthorizationHeader;
            }

        #endregion

        #region Métodos para el cierre de sesiones

            /// <summary>
            /// Realiza la finalización de la sesión del identificador de la sesión especificada en el AccesToken
            /// </summary>
            /// <param name="token">Token que contiene el formato de autorización</param>
            public void LogOut(AccessToken token)
            {
                // The token's Id is the session id and must parse as a Guid. A null token throws
                // before the parse.
                if (!Guid.TryParse(token.Id, out var sessionID))
                {
                    throw new ACSAuthenticationException(MethodBase.GetCurrentMethod().Name, TOKENIDNOTGUID);
                }

                // The release call is authorized with the same token whose session it ends.
                ReleaseSession(token, sessionID);
            }


            private void ReleaseSession(AccessToken token, Guid sessionID)
            {
                var _params = new ReleaseSessionParams()
                {
                    IdentityID = token.IdentityID,
                    SessionID = sessionID
                };
                // The service is called with a new Guid on every release.
                var callsParams = new CallServiceParams(
                        token.AuthorizationHeader,
                        new Uri($"{_acsServiceUri}{RELEASESESSIONENDPOINT}"),
                        Guid.NewGuid(),
                         _params
                    );
                ServiceHelper.CallRestService(callsParams);

            }
        #endregion

        #region Métodos relaciones con el login de los servicios

        private LoginResult CallLoginServiceAPI(LoginServiceParams loginServiceParams)
        {
            LoginResult result;
            var callsParams = new CallServiceParams(
                    "",
                    new Uri($"{_acsServiceUri}{LOGINSERVICEENDPOINT}"),
                    Guid.Empty,
                    loginServiceParams
                );
            string jsonResult = ServiceHelper.CallRestService(callsParams);
            result = JsonSerializer.DeserializeObject<LoginResult>(jsonResult);
            return result;
        }

        /// <summary>
        /// Agrega los valores de acceso en la caché de memoria de la aplicación
        /// </summary>
        /// <param name="tokenCacheKey">Llave con la que se guarda el token en caché</param>
        /// <param name="loginResult">Resultado del login proveído por ACS</param>
        private void AddTokenToCache(string tokenCacheKey, LoginResult loginResult)
        {
            TimeSpan? expiryTime;


            expiryTime = null;
            // DateTime.MinValue means the service sent no expiry, so the entry is kept for the
            // default of 30 minutes.
            if (loginResult.AccessToken.ExpiresOn == DateTime.MinValue)
            {
                expiryTime = _defaultCacheTime;
            }
            else
            {
                // The cache lifetime is the time left on the token. For example, if a token
                // expires at 10:30 UTC and the time is now 10:00 UTC, it is cached for 30 minutes.
                // Both values are in UTC so local time zones do not shift the result.
                expiryTime = loginResult.AccessToken.ExpiresOn.ToUniversalTime() - DateTime.UtcNow;
            }
            // The whole LoginResult is stored as JSON, and LoginService deserializes it on each
            // read.
            _memoryCacheManager.Add(new CacheObject(
                tokenCacheKey, JsonSerializer.SerializeObject(loginResult))
                , expiryTime);
        }
        #endregion

    }
}
