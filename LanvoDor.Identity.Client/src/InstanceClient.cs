using LanvoDor.Common.Base.Schema.Parameters.Base;
using LanvoDor.Common.Library.Public;
using LanvoDor.Identity.Client.API_Caller;
using LanvoDor.Identity.Schema;
using InstanceUpdateParams = LanvoDor.Platform.Layer2.Company.Schema.Input.InstanceUpdateParams;
using Serialize.Linq.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace LanvoDor.Identity.Client
{
    /// <summary>
    /// Wraps the instance endpoints of the identity service. Every call sends the stored
    /// authorization header and a transaction id, and returns the raw JSON string from the caller,
    /// deserialized here.
    /// </summary>
    public class InstanceClient
    {
        private string _authorizationHeader;
        private string _identityHost;
        private IAPICaller _caller;
        #region Endpoints
        private const string INSTANCEENDPOINT = "/api/Instances/";
        /// <summary>
        /// Goes between an instance id and a user id, so both ids stay path segments.
        /// </summary>
        private const string USERPART = "/Users/";
        #endregion

        /// <summary>
        /// Uses the built-in ServiceHelperCaller. Use the other constructor to put in a different
        /// caller.
        /// </summary>
        public InstanceClient(string identityHost, string authorizationHeader) {
            _authorizationHeader = authorizationHeader; 
            _identityHost = identityHost;
            _caller = new ServiceHelperCaller();
        }

        /// <summary>
        /// Lets the caller be supplied, so requests can be sent some other way. The caller is
        /// stored as given, with no null check.
        /// </summary>
        public InstanceClient(IAPICaller caller, string identityHost, string authorizationHeader) {
            _authorizationHeader = authorizationHeader; 
            _identityHost = identityHost;
            _caller = caller;
        }

        /// <summary>
        /// Crea una Instancia
        /// </summary>
        /// <param name="name">Nombre de la Instancia Nueva</param>
        /// <param name="companyID">Id de la Empresa</param>
        /// <param name="resourceID">Id del Recurso</param>
        /// <param name="transactionID">TransaccionID a la que pertenece</param>
        /// <returns>Id de la Instancia Nueva</returns>
        public Guid Create(string name, Guid companyID, Guid resourceID, Guid? transactionID = null) {
            var creationParams = new InstanceCreationParams(name, companyID, resourceID);
            // A missing transaction id is replaced by a new one on each call, so calls made
            // without an id are not grouped under one transaction.
            string requestResult = _caller.CallPostService(transactionID ?? Guid.NewGuid(), _authorizationHeader, new Uri(new Uri(_identityHost), INSTANCEENDPOINT), creationParams);
            // The response body is expected to be the JSON of the new instance Guid.
            return JsonSerializer.DeserializeObject<Guid>(requestResult);
        }
        
        /// <summary>
        /// Actualiza al Instancia
        /// </summary>
        /// <param name="instanceID">Id de la instancia a actualizar</param>
        /// <param name="name">Nombre nuevo</param>
        /// <param name="transactionID">TransaccionID a la que pertenece</param>
        public void Update(Guid instanceID, string name, Guid? transactionID = null) {
            var updateParams = new InstanceUpdateParams(name);
            // The instance id goes in the path and only the new name goes in the body.
            _caller.CallPutService(transactionID ?? Guid.NewGuid(), _authorizationHeader, new Uri(new Uri(_identityHost), $"{INSTANCEENDPOINT}{instanceID}"), updateParams);
        }
        /// <summary>
        /// Actualiza el alias de un usuario con un UserInstanceID
        /// </summary>
        /// <param name="userInstanceID">UserIntanceID a actualizar</param>
        /// <param name="alias">Alias Nuevo</param>
        /// <param name="transactionID">TransaccionID a la que pertenece</param>
        public void UpdateAlias(Guid userInstanceID, string alias, Guid? transactionID = null) {
            var updateAliasParams = new UserInstanceUpdateAliasParams(userInstanceID, alias);
            // The user-instance id goes in the body, not the path, so the URL is the same for
            // every record.
            _caller.CallPutService(transactionID ?? Guid.NewGuid(), _authorizationHeader, new Uri(new Uri(_identityHost), $"{INSTANCEENDPOINT}Users/UpdateAlias"), updateAliasParams);
        }
        /// <summary>
        /// Actualiza el favortito de un usaurio con base a su UserInstanceID
        /// </summary>
        /// <param name="userInstanceID">UserIntanceID a actualizar</param>
        /// <param name="favorite">Bandera de favorito</param>
        /// <param name="transactionID">TransaccionID a la que pertenece</param>
        public void UpdateFavorite(Guid userInstanceID, bool favorite, Guid? transactionID = null) {
            var updateFavoriteParams = new UserInstanceUpdateFavoriteParams(userInstanceID, favorite);
            _caller.CallPutService(transactionID ?? Guid.NewGuid(), _authorizationHeader, new Uri(new Uri(_identityHost), $"{INSTANCEENDPOINT}Users/UpdateFavorite"), updateFavoriteParams);
        }
        /// <summary>
        /// Actualiza el estatus de un usuario con un UserInstanceID
        /// </summary>
        /// <param name="userInstanceID">UserIntanceID a actualizar</param>
        /// <param name="statusID">Estatus nuevo</param>
        /// <param name="transactionID">TransaccionID a la que pertenece</param>
        public void UpdateStatus(Guid userInstanceID, int statusID, Guid? transactionID = null) {
            var statusParams = new UserInstanceUpdateStatusParams(userInstanceID, statusID);
            // statusID is sent as a plain int, with no check on its range here.
            _caller.CallPutService(transactionID ?? Guid.NewGuid(), _authorizationHeader, new Uri(new Uri(_identityHost), $"{INSTANCEENDPOINT}Users/UpdateStatus"), statusParams);
        }
        /// <summary>
        /// Actualiza un listado de instancias con un diccionario de IntanceID y estatus
        /// </summary>
        /// <param name="instanceStatus">Diccionario con IntanceID y sus estatus nuevos</param>
        /// <param name="transactionID">TransaccionID a la que pertenece</param>
        public void UpdateStatus(Dictionary<Guid, int> instanceStatus, Guid? transactionID = null) {
            // Each key takes the position the single-record overload gives to userInstanceID. An
            // empty dictionary still sends a request with an empty list.
            var statusParams = instanceStatus.Select(r => new UserInstanceUpdateStatusParams(r.Key, r.Value)).ToList();
            // The whole list goes as one body in one request, under one transaction id.
            _caller.CallPutService(transactionID ?? Guid.NewGuid(), _authorizationHeader, new Uri(new Uri(_identityHost), $"{INSTANCEENDPOINT}Users/UpdateStatusList"), statusParams);
        }
        /// <summary>
        /// Elimina una Instancia
        /// </summary>
        /// <param name="instanceID">Id de la Instancia</param>
        /// <param name="transactionID">TransaccionID a la que pertenece</param>
        public void Delete(Guid instanceID, Guid? transactionID = null) {

            // Deletes by the id in the path, with no body.
            _caller.CallDeleteService(transactionID ?? Guid.NewGuid(), _authorizationHeader, new Uri(new Uri(_identityHost), $"{INSTANCEENDPOINT}{instanceID}"));

        }
        /// <summary>
        /// Obtiene una Instancia
        /// </summary>
        /// <param name="instanceID">Id de la Instancia</param>
        /// <param name="transactionID">TransaccionID a la que pertenece</param>
        /// <returns>Instancia encontrada</returns>
        public Instance Get(Guid instanceID, Guid? transactionID = null) {
            var result = _caller.CallGetService(transactionID ?? Guid.NewGuid(), _authorizationHeader, new Uri(new Uri(_identityHost), $"{INSTANCEENDPOINT}{instanceID}"));
            // An empty or null response becomes null, so a missing instance returns null and does
            // not throw.
            return string.IsNullOrEmpty(result) ? null : JsonSerializer.DeserializeObject<Instance>(result);
        }
        /// <summary>
        /// Obtiene las instancias relacionadas a los recursos
        /// </summary>
        /// <param name="resourceIDs">Ids de los recursos</param>
        /// <param name="transactionID">TransaccionID a la que pertenece</param>
        /// <returns>Instancias encontradas</returns>
        public List<Instance> Get(IEnumerable<Guid> resourceIDs, Guid? transactionID = null) {
            // POST, not GET, so the id list can go in the body. The list is sent as given, even
            // when empty.
            var result = _caller.CallPostService(transactionID ?? Guid.NewGuid(), _authorizationHeader, new Uri(new Uri(_identityHost), $"{INSTANCEENDPOINT}{"ByResource"}"), resourceIDs);
            // As with the single Get, an empty response gives null, not an empty list.
            return string.IsNullOrEmpty(result) ? null : JsonSerializer.DeserializeObject<List<Instance>>(result);
        }
        /// <summary>
        /// Obtiene las instancias utilizando una expresion en formato ExpressionNode
        /// </summary>
        /// <param name="query">Expresion Linq</param>
        /// <param name="paging">Parametros de paginación</param>
        /// <param name="transactionID">TransaccionID a la que pertenece</param>
        /// <returns>Instancias encontradas</returns>
        public List<Instance> Get(Expression<Func<Instance, bool>> query, PagingParams paging = null, Guid? transactionID = null) {
            // The LINQ predicate is turned into a Serialize.Linq expression node and then into
            // JSON text, so the server can rebuild it. The string overload receives this same
            // form.
            var filterNode = query.ToExpressionNode();
            return Get(JsonSerializer.SerializeObjectNewtonsoft(filterNode), paging, transactionID);
        }
        /// <summary>
        /// Obtiene las instancias utilizando una expresion en formato ExpressionNode
        /// </summary>
        /// <param name="query">Expresion string ExpressionNode</param>
        /// <param name="paging">Parametros de paginación</param>
        /// <param name="transactionID">TransaccionID a la que pertenece</param>
        /// <returns>Instancias encontradas</returns>
        public List<Instance> Get(string query, PagingParams paging = null, Guid? transactionID = null) {
            // Guid.Empty is passed as the first QueryParams value. A null paging value is passed
            // through unchanged.
            var queryParams = new QueryParams(Guid.Empty, query, paging);
            string requestResult = _caller.CallPostService(transactionID ?? Guid.NewGuid(), _authorizationHeader, new Uri(new Uri(_identityHost), $"{INSTANCEENDPOINT}ByExpression"), queryParams);
            // Unlike Get by resource, an empty response is not turned into null here. It goes
            // straight to the deserializer.
            return JsonSerializer.DeserializeObject<List<Instance>>(requestResult);
        }
        /// <summary>
        /// Asocia un usuario a una Instancia
        /// </summary>
        /// <param name="instanceID">Id de la Instancia</param>
        /// <param name="userID">Id del Usuario</param>
        /// <param name="transactionID">TransaccionID a la que pertenece</param>
        public void Associate(Guid instanceID, Guid userID, Guid? transactionID = null) {

            // The literal null is taken as the whole params array, so the POST is sent with a null
            // parameter array and the ids travel only in the path.
            _caller.CallPostService(transactionID ?? Guid.NewGuid(), _authorizationHeader, new Uri(new Uri(_identityHost), $"{INSTANCEENDPOINT}{instanceID}{USERPART}{userID}"), null);

        }
        /// <summary>
        /// Asocia una lista de usuarios a una Instancia
        /// </summary>
        /// <param name="userinstances">Ids de Usuario-Instancia </param>
        /// <param name="transactionID">TransaccionID a la que pertenece</param>
        public void Associate(List<UserInstance> userinstances, Guid? transactionID = null) {

            // The list is sent as one parameter, so all links go in one request.
            _caller.CallPostService(transactionID ?? Guid.NewGuid(), _authorizationHeader, new Uri(new Uri(_identityHost), $"{INSTANCEENDPOINT}"+"Users/"), userinstances);

        }

        /// <summary>
        /// Desasociar un Usuario de una Instancia
        /// </summary>
        /// <param name="instanceID">Id de la Instancia</param>
        /// <param name="userID">Id del Usuario</param>
        /// <param name="transactionID">TransaccionID a la que pertenece</param>
        public void Dissociate(Guid instanceID, Guid userID, Guid? transactionID = null) {

            // Removes only the one user-instance link named by both ids in the path.
            _caller.CallDeleteService(transactionID ?? Guid.NewGuid(), _authorizationHeader, new Uri(new Uri(_identityHost), $"{INSTANCEENDPOINT}{instanceID}{USERPART}{userID}"));

        }
        /// <summary>
        /// Desasociar todos los Usuarios de una Instancia
        /// </summary>
        /// <param name="instanceID">Id de la Instancia</param>
        /// <param name="transactionID">TransaccionID a la que pertenece</param>
        public void Dissociate(Guid instanceID, Guid? transactionID = null) {

            // The URL ends in "/Users/" with no user id, which tells it apart from the single-user
            // overload. That makes it cover every user of the instance.
            _caller.CallDeleteService(transactionID ?? Guid.NewGuid(), _authorizationHeader, new Uri(new Uri(_identityHost), $"{INSTANCEENDPOINT}{instanceID}{USERPART}"));
        }

        /// <summary>
        /// Elimina varias relaciones Usuarios Instancias
        /// </summary>
        /// <param name="ids">Ids de la Relacion Usuario Instancia</param>
        /// <param name="transactionID">TransaccionID a la que pertenece</param>
        public void Dissociate(List<Guid> ids, Guid? transactionID = null) {

            // POST to "Users/Deletion", not DELETE, because the ids of the relations go in the
            // body. CallDeleteService takes no body.
            _caller.CallPostService(transactionID ?? Guid.NewGuid(), _authorizationHeader, new Uri(new Uri(_identityHost), $"{INSTANCEENDPOINT}" + $"Users/Deletion"), ids);

        }

        /// <summary>
        /// Obtiene una relacion Usuario Instancia
        /// </summary>
        /// <param name="instanceID">Id de la Instancia</param>
        /// <param name="userID">Id del Usuario</param>
        /// <param name="transactionID">TransaccionID a la que pertenece</param>
        /// <returns>UserInstance</returns>
        public UserInstance GetAssociation(Guid instanceID, Guid userID, Guid? transactionID = null) {
            string result = _caller.CallGetService(transactionID ?? Guid.NewGuid(), _authorizationHeader, new Uri(new Uri(_identityHost), $"{INSTANCEENDPOINT}{instanceID}{USERPART}{userID}"));
            // There is no empty-response check here, so a missing link depends on how the
            // deserializer handles an empty string.
            return JsonSerializer.DeserializeObject<UserInstance>(result);
        }

        /// <summary>
        /// Obtiene una lista usuario Instancia apartir de un UserID
        /// </summary>
        /// <param name="userID">UserID del usuario</param>
        /// <param name="transactionID">TransaccionID a la que pertenece</param>
        /// <returns>Lista de UserInstace</returns>
        public List< UserInstance> GetAssociation(Guid userID, Guid? transactionID = null) {

            // The user id follows "Users/" with no instance segment, so it returns the links of
            // that user across all instances.
            string result = _caller.CallGetService(transactionID ?? Guid.NewGuid(), _authorizationHeader, new Uri(new Uri(_identityHost), $"{INSTANCEENDPOINT}Users/{userID}"));
            return JsonSerializer.DeserializeObject<List<UserInstance>>(result);

        }

        /// <summary>
        /// Obtiene los UserInstance utilizando una expresion en formato ExpressionNode
        /// </summary>
        /// <param name="query">Expresion Linq</param>
        /// <param name="paging">Parametros de paginación</param>
        /// <param name="transactionID">TransaccionID a la que pertenece</param>
        /// <returns>Instancias encontradas</returns>
        public List<UserInstance> GetAssociation(Expression<Func<UserInstance, bool>> query, PagingParams paging = null, Guid? transactionID = null) {
            var filterNode = query.ToExpressionNode();
            // Built the same way as the instance query, with Guid.Empty and the paging passed as
            // given.
            var queryParams = new QueryParams(Guid.Empty, JsonSerializer.SerializeObjectNewtonsoft(filterNode), paging);

            string requestResult = _caller.CallPostService(transactionID ?? Guid.NewGuid(), _authorizationHeader, new Uri(new Uri(_identityHost), $"{INSTANCEENDPOINT}Users/ByExpression"), queryParams);
            return JsonSerializer.DeserializeObject<List<UserInstance>>(requestResult);
        }

        /// <summary>
        /// Habilita las Instancias
        /// </summary>
        /// <param name="instancesID">Ids de las instancias a habilitar</param>
        /// <param name="transactionID">TransaccionID a la que pertenece</param>
        public void Enable(List<Guid> instancesID, Guid? transactionID = null) {
            // The ids are wrapped in InstancesIDsParams because the endpoint takes an object, not
            // a bare list.
            var req = new InstancesIDsParams() { InstancesIDs = instancesID };
            _caller.CallPutService(transactionID ?? Guid.NewGuid(), _authorizationHeader, new Uri(new Uri(_identityHost), $"{INSTANCEENDPOINT}Enable"), req);
        }

        /// <summary>
        /// Habilitar instancia
        /// </summary>
        /// <param name="instanceID">Id de la instancia</param>
        /// <param name="transactionID">TransaccionID a la que pertenece</param>
        public void Enable(Guid instanceID, Guid? transactionID = null) {
            // Sends a one-element list to the list endpoint, under the same transaction id.
            Enable(new List<Guid>() { instanceID }, transactionID);
        }

        /// <summary>
        /// Deshabilita las Instancias
        /// </summary>
        /// <param name="instancesID">Ids de las instancias a deshabilitar</param>
        /// <param name="transactionID">TransaccionID a la que pertenece</param>
        public void Disable(List<Guid> instancesID, Guid? transactionID = null) {

            // The same request shape as Enable. Only the endpoint differs.
            var req = new InstancesIDsParams() { InstancesIDs = instancesID };
            _caller.CallPutService(transactionID ?? Guid.NewGuid(), _authorizationHeader, new Uri(new Uri(_identityHost), $"{INSTANCEENDPOINT}Disable"), req);

        }
        /// <summary>
        /// Deshabilitar Instancia
        /// </summary>
        /// <param name="instanceID">Id de la Instancia</param>
        /// <param name="transactionID">TransaccionID a la que pertenece</param>
        public void Disable(Guid instanceID, Guid? transactionID = null) {
            // Sends a one-element list to the list endpoint, under the same transaction id.
            Disable(new List<Guid>() { instanceID }, transactionID);
        }
    }
}
