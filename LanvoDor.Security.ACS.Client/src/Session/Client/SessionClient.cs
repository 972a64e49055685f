using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LanvoDor.Common.ManageException;
using LanvoDor.Common.Proxy;
using LanvoDor.Security.ACS.Client;
using LanvoDor.Security.Token.Schema;
using LanvoDor.Security.ACS.Client.Schema.Entities;
using LanvoDor.Session.ManageException;
using LanvoDor.Common.Library.Public;
using LanvoDor.Session.Schema;
using static LanvoDor.Security.Token.Schema.TokenTypeCollection;

namespace LanvoDor.Session.Client
{
    /// <summary>
    /// Cliente de sesiones con ACS
    /// </summary>
    public class SessionClient : BaseAuthClient
    {
        #region Declaraciones
            private const string VALIDATESESSIONENDPOINT = "Session/Validate";
            private const string GETSESSIONENDPOINT = "Session/Get";
            private const string ATTRIBUTESESSIONENDPOINT = "Session/SetAttribute";
            private static Uri _uriSessionValidate;
            private static Uri _uriSessionSetAtt;
            private AccessToken _token;
        #endregion

        #region Constructores Públicos
            /// <summary>
            /// Inicia el cliente de sesiones con solamente el token de acceso obtenido por medio de ACS
            /// </summary>
            /// <param name="authorizationHeader">Header de seguridad obtenido por medio de ACS</param>
            public SessionClient(string authorizationHeader)
            {
                // The token must be validated first because every later step reads _token, and
                // GetSessionUris relies on _acsServiceUri, which the base constructor has already
                // set.
                _token = ValidateToken(authorizationHeader);
                GetSessionUris();
                // The token type is checked before ValidateSession so that a service token fails
                // with code 7000 instead of reaching the session endpoint. Service identities have
                // no session.
                ValidateTokenType(_token);
                ValidateSession(_token);
            }

            /// <summary>
            /// Inicia un cliente de sesiones para una sesión específica
            /// </summary>
            /// <param name="authorizationHeader">Header de seguridad obtenido por medio de ACS</param>
            /// <param name="authUri">Uri de autenticación ACS, si se especifica se sobreescribe el valor de anteriores instanciaciones</param>
            public SessionClient(string authorizationHeader, string authUri):base(authUri)
            {    
                // This follows the same order as the single-argument constructor, except that
                // base(authUri) has already replaced the shared static service Uri for every
                // client.
                _token = ValidateToken(authorizationHeader);
                 GetSessionUris();
                ValidateTokenType(_token);
                ValidateSession(_token);
            }
        #endregion 

        #region Metodos privados
            /// <summary>
            /// Valida si la sesión actual es correcta, de lo contrario lanza una excepción
            /// </summary>
            /// <param name="accesToken">Token de la sesión actual</param>
            private void ValidateSession(AccessToken accesToken)
            {
                // Guid.Parse throws FormatException when the token Id is not a Guid. Any failure
                // reported by the service surfaces as an exception from CallRestService, and
                // nothing is returned.
                var paramsSession = new GetSessionParams(accesToken.IdentityID,Guid.Parse(accesToken.Id));
                // This uses the _token field rather than the argument. The two are the same object
                // only because the constructors assign _token before calling this method.
                var cacllParams=new CallServiceParams(_token.AuthorizationHeader,_uriSessionValidate,Guid.Empty,paramsSession);
                ServiceHelper.CallRestService(cacllParams);            
            }

            /// <summary>
            /// Valida que el token no sea de tipo servicio, de lo contrario lanza una excepción
            /// </summary>
            /// <param name="token">Token de la sesión actual</param>
            private void ValidateTokenType(AccessToken token)
            {
                if (token.TokenType == TokenType.Service)
                {
                    ManagerException.Throw<SessionException>(MethodBase.GetCurrentMethod(),
                        "El token es de tipo servicio, una identidad servicio no posee sesión",
                         7000);
                }
            }
            /// <summary>
            /// Obtiene en las uris estáticas de acceso a las APIS los valores correctos de acceso
            /// </summary>
            private void GetSessionUris()
            {
                _uriSessionValidate = new Uri($"{_acsServiceUri}{VALIDATESESSIONENDPOINT}");
                _uriSessionSetAtt = new Uri($"{_acsServiceUri}{ATTRIBUTESESSIONENDPOINT}");
            }

            /// <summary>
            /// Convierte un dicionary de atributos a objectos de tipo schema que se pasan como parámetro a la sesión
            /// </summary>
            /// <param name="attributesKeyValue"></param>
            /// <returns></returns>
            private SetAttributeParams GetParamsForAttributes(Dictionary<string,string> attributesKeyValue)
            {
                // A null dictionary throws here. An empty dictionary sends an empty attribute
                // list. Keys are already unique because they come from a Dictionary.
                var attributeList=attributesKeyValue.Select(d=>new AttributeParams { Key=d.Key, Value=d.Value}).ToList();
                return new SetAttributeParams(_token.IdentityID,Guid.Parse(_token.Id),attributeList);
            }

        #endregion

        #region Metodos públicos

            /// <summary>
            /// Modifica o crea nuevos valores para la sesión en base al diccionario indicado
            /// </summary>
            /// <param name="attributesKeyValue">Diccionario con los atributos a modificar o crear en la sesión</param>
            public void SetAttributes(Dictionary<string, string> attributesKeyValue)
            {
                // Attributes are sent in a single call, and the session is identified by the
                // token's IdentityID and Id.
                var setAttributeParms = GetParamsForAttributes(attributesKeyValue);
                var cacllParams = new CallServiceParams(_token.AuthorizationHeader, _uriSessionSetAtt,Guid.Empty, setAttributeParms);
                ServiceHelper.CallRestService(cacllParams);
            }


            /// <summary>
            /// Obtiene los atributos de la sesión en base el AccesToken con el que se inicializo el cliente
            /// </summary>
            /// <returns>Diccionario de la sesión </returns>
            public Dictionary<string,string> GetAttributes()
            {
                // The session is read through the validate endpoint, which returns the session
                // together with its attributes.
                var sessionParams = new GetSessionParams(_token.IdentityID, Guid.Parse(_token.Id));
                var cacllParams = new CallServiceParams(_token.AuthorizationHeader, _uriSessionValidate, Guid.Empty, sessionParams);
                var jsonResult=ServiceHelper.CallRestService(cacllParams);
                var results = JsonSerializer.DeserializeObject<GetSessionResult>(jsonResult);
                // When the service returns no session, the caller gets null rather than an empty
                // dictionary.
                if (results.Session == null)
                    return null;
              
                return JsonSerializer.DeserializeObject<GetSessionResult>(jsonResult).Session.Attributes;
            }

            /// <summary>
            /// Obtiene los atributos de la sesión en base el AccesToken con el que se inicializo el cliente aplicando una función de filtrado
            /// </summary>
            /// <param name="queryExpression">Función que indica la forma de filtrar los datos</param>
            /// <returns></returns>
            public Dictionary<string,string> GetAttributes(Func<KeyValuePair<string, string>, bool> queryExpression)
            {
                // The filter runs locally on the dictionary already fetched. A fresh copy is
                // built, so changing the result does not alter the session.
                return (GetAttributes() ?? new Dictionary<string, string>()).Where(queryExpression).ToDictionary(p => p.Key, p => p.Value);
            }
        #endregion
    }
}
