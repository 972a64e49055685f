using LanvoDor.Common.Proxy;
using System;
using System.Reflection;
using LanvoDor.Security.ACS.ManageException;
using LanvoDor.Security.Token.Schema;
using System.Net.Http;
using LanvoDor.Common.Library.Public;
using LanvoDor.Common.Config;

namespace LanvoDor.Security.ACS.Client
{
    /// <summary>
    /// Clase base que implementa la inicialización del cliente de ACS
    /// </summary>
    public abstract  class BaseAuthClient:IDisposable
    {
        /// <summary>
        /// Dirección a la API de autenticación
        /// </summary>
        protected static Uri _acsServiceUri;
        /// <summary>
        /// Define la uri de acceso como caena
        /// </summary>
        protected static string _acsServiceUriString;
     
        /// <summary>
        /// Valores estáticos de los endpoints a acceder consumidos por el cliente
        /// </summary>
        private const string VALIDATETOKENENDPOINT = "ValidateToken";
        /// <summary>
        /// Constructor de la clase base que busca obtener la clave que usa ConfigManager acrchivo de configuración de ACS
        /// </summary>
        static BaseAuthClient()
        {
            // A missing "ACSService" setting must not break type initialization. The parameterless
            // constructor reports it instead.
            try
            {
                _acsServiceUriString = ConfigManager.GetValue("ACSService");
            }
            catch
            {
                //No procesa la excepción sino encuentra el valor se la pasa al usuario para que lo defina manualmente
            }

        }

        /// <summary>
        /// Constructor que busca obtener el valor de Uri de acceso definida en algun del archivo de configuración
        /// </summary>

        public BaseAuthClient()
        {
            // A null or relative value from configuration fails TryCreate, so the client cannot be
            // built without an absolute Uri.
            if (!Uri.TryCreate(_acsServiceUriString, UriKind.Absolute, out _acsServiceUri))
            {
                throw new ACSAuthenticationException(MethodBase.GetCurrentMethod().Name, ERRORNOAUTHURI);
            }
        }

        /// <summary>
        /// Constructor base que recibe como parámetro la Uri de acceso de la API
        /// </summary>
        /// <param name="authUri"></param>
        public BaseAuthClient(string authUri)
        {
            // The Uri is written to the static field, so it replaces the address for every client
            // in the process, including ones created earlier.
            if (!Uri.TryCreate(authUri, UriKind.Absolute, out _acsServiceUri))
            {
                throw new ACSAuthenticationException(MethodBase.GetCurrentMethod().Name, ERRORNOAUTHURI);
            }
        }
        /// <summary>
        /// Valida el token de autentificación especificado en el parámetro authorizationHeader
        /// </summary>
        /// <param name="authorizationHeader">Header de seguridad obtenido por medio de ACS</param>
        public AccessToken ValidateToken(string authorizationHeader)
            {
                // Only the Authorization header identifies the token to validate. The call has no
                // body.
                var _params = new CallServiceParams(
                        authorizationHeader,
                        new Uri($"{_acsServiceUri}{VALIDATETOKENENDPOINT}"),
                        Guid.NewGuid(),
                        null
                    );
                string jsonResult = ServiceHelper.CallRestService(_params);
                return JsonSerializer.DeserializeObject<AccessToken>(jsonResult);
            }


            private const string ERRORNOAUTHURI = "Favor especifica una uri válida para la API de autenticación";
        



        #region IDisposable Support
        /// <summary>
        /// This flag makes repeated Dispose calls do nothing. No resources are held, so disposing
        /// only sets it.
        /// </summary>
        private bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    
                }
                disposedValue = true;
            }

        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
