using System;
using System.Collections.Generic;
using LanvoDor.Common.Config;
using LanvoDor.Common.Base.Schema.Parameters.Base;
using static LanvoDor.Security.Permission.Schema.PermissionEnums;
using Serialize.Linq.Extensions;
using System.Linq.Expressions;
using LanvoDor.Security.Permission.Schema;
using LanvoDor.Common.Library.Public;
using LanvoDor.Common.Library.Private;
using LanvoDor.Security.Permission.ManageException;

namespace LanvoDor.Security.Permission.Client
{
    /// <summary>
    /// Implementacion del Permission nivel servicio
    /// </summary>
    public class ServicePermissionClient : BasePermissionClient
    {
        #region Constructores

        /// <summary>
        /// Constructor de la clase
        /// </summary>
        /// <param name="authorizationHeader">Cadena de autenticacion para el uso del servicio</param>
        public ServicePermissionClient(string authorizationHeader) : base(authorizationHeader)
        {

        }

        /// <summary>
        /// Constructor de la clase
        /// </summary>
        /// <param name="domain">Dominio con el que se consumira el servicio</param>
        /// <param name="authorizationheader">Cadena de autenticacion para el uso del servicio</param>
        public ServicePermissionClient(string domain, string authorizationheader) : base(domain, authorizationheader)
        {

        }

        #endregion

        #region Services

        #region Get
        /// <summary>
        /// Obtiene lista de Servicios de acceso
        /// </summary>
        /// <param name="expression">Expresion de consulta</param>
        /// <param name="identityWorkID">Identificador de rastreabilidad de procesos (OBLIGATORIO)</param>
        /// <param name="pagingParams">Parametros de paginacion de datos(OPCIONAL)</param>
        /// <returns>Lista de Servicios de acceso</returns>
        public List<Service> GetServices(string expression, Guid identityWorkID, PagingParams pagingParams = null)
        {
            // This overload takes the query already in string form and passes it to
            // SetQueryParams. The typed overloads below build the query from a lambda instead.
            var queryParams = SetQueryParams(expression, identityWorkID, pagingParams);
            return FindServices(queryParams);
        }

        /// <summary>
        /// Obtiene lista de Servicios de acceso
        /// </summary>
        /// <param name="name">Nombre del Servicio</param>
        /// <param name="identityWorkID">Identificador de rastreabilidad de procesos (OBLIGATORIO)</param>
        /// <param name="pagingParams">Parametros de paginacion de datos(OPCIONAL)</param>
        /// <returns>Lista de Servicios de acceso</returns>
        public List<Service> GetServicesByName(string name, Guid identityWorkID, PagingParams pagingParams = null)
        {
            // The lambda is not run locally. It is turned into an expression node and sent with
            // the query, so the filter is applied on the server. Contains is a substring match, so
            // "adm" also matches "Admin".
            Expression<Func<Service, bool>> expression = s => s.Name.Contains(name);
            var queryParams = SetQueryParams(expression.ToExpressionNode(), identityWorkID, pagingParams);
            return FindServices(queryParams);
        }

        /// <summary>
        /// Obtiene lista de Servicios de acceso
        /// </summary>
        /// <param name="idList">GUIDs de los Servicios</param>
        /// <param name="identityWorkID">Identificador de rastreabilidad de procesos (OBLIGATORIO)</param>
        /// <param name="pagingParams">Parametros de paginacion de datos(OPCIONAL)</param>
        /// <returns>Lista de Servicios de acceso</returns>
        public List<Service> GetServicesByID(List<Guid> idList, Guid identityWorkID, PagingParams pagingParams = null)
        {
            // The captured idList travels inside the expression. Contains on an empty list matches
            // nothing, so an empty list yields no services rather than all of them.
            Expression<Func<Service, bool>> expression = s => idList.Contains(s.ID);
            var queryParams = SetQueryParams(expression.ToExpressionNode(), identityWorkID, pagingParams);
            return FindServices(queryParams);
        }
        #endregion

        #region Create
        /// <summary>
        /// Crea un Permiso
        /// </summary>
        /// <param name="permissionList">Lista de permisos a crear</param>
        /// <param name="identityWorkID">Identificador de rastreabilidad de procesos (OBLIGATORIO)</param>
        public void CreatePermissions(List<Permission.Schema.Permission> permissionList, Guid identityWorkID)
        {
            // Unlike DeleteService, no check is made here on the list or the trace ID before the
            // request is sent.
            var parameters = new PermissionParams();
            parameters.PermissionList = permissionList;
            parameters.IdentityWorkID = identityWorkID;

            // The path is appended straight to permissionDomain with no separator, so the domain
            // must end with a slash. new Uri also throws if the joined text is not an absolute
            // URI.
            var url = new Uri(permissionDomain + "api/Permission/Create");
            // The response body is discarded. Success here means only that CallService returned
            // without throwing.
            CallService(url, parameters);
        }
        #endregion

        #region Create Services
        /// <summary>
        /// Crea un servicio
        /// </summary>
        /// <param name="serviceList">Lista de servicios a crear</param>
        /// <param name="identityWorkID">Identificador de rastreabilidad de procesos (OBLIGATORIO)</param>
        public void CreateServices(List<Service> serviceList, Guid identityWorkID)
        {
            // The list is sent as given; an empty or null list is not rejected on this side.
            var parameters = new ServiceParams();
            parameters.ServiceList = serviceList;
            parameters.IdentityWorkID = identityWorkID;

            var url = new Uri(permissionDomain + "api/Service/Create");
            CallService(url, parameters);
        }
        #endregion

        #region
        /// <summary>
        /// Obtiene los permisos relacionados a un Servicio
        /// </summary>
        /// <param name="serviceID">ID del Servicio</param>
        /// <param name="identityWorkID">Identificador de rastreabilidad de procesos (OBLIGATORIO)</param>
        /// <returns>Lista de ServicePermissions del Servicio</returns>
        public List<ServicePermission> GetPermissionsFromService(Guid serviceID, Guid identityWorkID)
        {
            // The same parameter type is used for adding relations. Here only ServiceID and the
            // trace ID are set, and PermissionsToRelate is left at its default.
            var parameters = new ServicePermissionParams();
            parameters.ServiceID = serviceID;
            parameters.IdentityWorkID = identityWorkID;

            var url = new Uri(permissionDomain + "api/ServicePermission/GetPermissionFromService");
            string json = CallService(url, parameters);
            // This endpoint returns a bare JSON array, so it is read straight into a list. The
            // Find endpoints instead return a wrapper object.
            var servicePermissionList = JsonSerializer.DeserializeObject<List<ServicePermission>>(json);

            return servicePermissionList;
        }
        #endregion

        #endregion




        #region Permissions

        #region Find

        #region GET
        /// <summary>
        /// Obtiene lista de Permisos
        /// </summary>
        /// <param name="expression">Expresion de consulta</param>
        /// <param name="identityWorkID">Identificador de rastreabilidad de procesos (OBLIGATORIO)</param>
        /// <param name="pagingParams">Parametros de paginacion de datos(OPCIONAL)</param>
        /// <returns>Lista de Permisos</returns>
        public List<Permission.Schema.Permission> GetPermissions(string expression, Guid identityWorkID, PagingParams pagingParams = null)
        {
            // Caller-supplied query string, as in GetServices. Its shape must suit the permission
            // search endpoint.
            var queryParams = SetQueryParams(expression, identityWorkID, pagingParams);
            return FindPermissions(queryParams);
        }

        /// <summary>
        /// Obtiene lista de Permisos
        /// </summary>
        /// <param name="name">Nombre del Permiso</param>
        /// <param name="identityWorkID">Identificador de rastreabilidad de procesos (OBLIGATORIO)</param>
        /// <param name="pagingParams">Parametros de paginacion de datos(OPCIONAL)</param>
        /// <returns>Lista de Permisos</returns>
        public List<Permission.Schema.Permission> GetPermissionsByName(string name, Guid identityWorkID, PagingParams pagingParams = null)
        {
            // Substring match on the permission name, serialized and evaluated remotely like the
            // service search.
            Expression<Func<Permission.Schema.Permission, bool>> expression = p => p.Name.Contains(name);
            var queryParams = SetQueryParams(expression.ToExpressionNode(), identityWorkID, pagingParams);
            return FindPermissions(queryParams);
        }

        /// <summary>
        /// Obtiene lista de Permisos
        /// </summary>
        /// <param name="type">Tipo del Permiso</param>
        /// <param name="identityWorkID">Identificador de rastreabilidad de procesos (OBLIGATORIO)</param>
        /// <param name="pagingParams">Parametros de paginacion de datos(OPCIONAL)</param>
        /// <returns>Lista de Permisos</returns>
        public List<Permission.Schema.Permission> GetPermissionsByType(PermissionEnums.PermissionType type, Guid identityWorkID, PagingParams pagingParams = null)
        {
            // PermissionTypeID is an int, so the enum is cast. The filter carries the enum's
            // numeric value, so renumbering PermissionType changes which permissions match.
            Expression<Func<Permission.Schema.Permission, bool>> expression = p => p.PermissionTypeID == (int)type;
            var queryParams = SetQueryParams(expression.ToExpressionNode(), identityWorkID, pagingParams);
            return FindPermissions(queryParams);
        }

        /// <summary>
        /// Obtiene lista de Permisos
        /// </summary>
        /// <param name="idList">GUIDs de los Permisos</param>
        /// <param name="identityWorkID">Identificador de rastreabilidad de procesos (OBLIGATORIO)</param>
        /// <param name="pagingParams">Parametros de paginacion de datos(OPCIONAL)</param>
        /// <returns>Lista de Permisos</returns>
        public List<Permission.Schema.Permission> GetPermissionsByID(List<Guid> idList, Guid identityWorkID, PagingParams pagingParams = null)
        {
            // An empty idList matches no permissions.
            Expression<Func<Permission.Schema.Permission, bool>> expression = p => idList.Contains(p.ID);
            var queryParams = SetQueryParams(expression.ToExpressionNode(), identityWorkID, pagingParams);
            return FindPermissions(queryParams);
        }
        #endregion

        #region Delete
        /// <summary>
        /// Elimina un permiso
        /// </summary>
        /// <param name="permissionIDs">Lista de PermissionIDs a eliminar</param>
        /// <param name="identityWorkID">Identificador de rastreabilidad de procesos (OBLIGATORIO)</param>
        public void DeletePermission(List<Guid> permissionIDs, Guid identityWorkID)
        {
            // No local checks on permissionIDs or the trace ID, unlike DeleteService below.
            var parameters = new DeletePermissionParams();
            parameters.PermissionIDs = permissionIDs;
            parameters.IdentityWorkID = identityWorkID;

            var url = new Uri(permissionDomain + "api/Permission/Delete");
            CallService(url, parameters);
        }

        /// <summary>
        /// Eliminar un Servicio
        /// </summary>
        /// <param name="serviceIDs">Lista de Servicios a Eliminar</param>
        /// <param name="identityWorkID">Identificador de rastreabilidad de procesos (OBLIGATORIO)</param>
        public void DeleteService(List<Guid> serviceIDs, Guid identityWorkID)
        {
            // Unlike the other methods in this class, deletion checks its input before anything is
            // sent. The list must be non-empty, every ID must pass the not-empty check, and so
            // must the trace ID. If any check throws, no request is built or sent.
            serviceIDs.IsNotANullOrEmptyList(DELETEEMPTYLIST);
            // Each element is checked on its own, so one bad ID in the list stops the whole
            // delete, not just that entry.
            serviceIDs.ForEach(l => l.MustNotBeNullOrEmpty<ServiceException>(DELETEELEMENTLIST));
            identityWorkID.MustNotBeNullOrEmpty<ServiceException>(NOIDENTITYWORKID);
            var parameters = new DeleteServiceParams();
            parameters.ServiceIDs = serviceIDs;
            parameters.IdentityWorkID = identityWorkID;

            var uri = new Uri(permissionDomain + "api/Service/Delete");
            CallService(uri, parameters);
        }
        #endregion

        #endregion

        #endregion

        #region ServicePermissions

        #region Create
        /// <summary>
        /// Agrega permisos a un Servicio
        /// </summary>
        public void AddServicePermission(Guid serviceID, List<PermissionToRelateParams> permissionList, Guid identityWorkID)
        {
            // Same parameter type as GetPermissionsFromService. Here the permissions to relate are
            // filled in as well.
            var parameters = new ServicePermissionParams();
            parameters.ServiceID = serviceID;
            parameters.IdentityWorkID = identityWorkID;
            parameters.PermissionsToRelate = permissionList;

            var uri = new Uri(permissionDomain + "api/ServicePermission/Add");
            CallService(uri, parameters);
        }
        #endregion

        #region Find
        /// <summary>
        /// Obtiene lista de ServicesPermissions
        /// </summary>
        /// <param name="expression">Expresion de consulta</param>
        /// <param name="identityWorkID">Identificador de rastreabilidad de procesos (OBLIGATORIO)</param>
        /// <param name="pagingParams">Parametros de paginacion de datos(OPCIONAL)</param>
        /// <returns>Lista de ServicesPermissions</returns>
        public List<ServicePermission> GetServicePermission(string expression, Guid identityWorkID, PagingParams pagingParams = null)
        {
            // Caller-supplied query string for the relation search. The results come back as the
            // bare list read by FindServicePermission.
            var queryParams = SetQueryParams(expression, identityWorkID, pagingParams);
            return FindServicePermission(queryParams);
        }

        /// <summary>
        /// Obtiene lista de ServicesPermissions
        /// </summary>
        /// <param name="permissionID">PermissionID</param>
        /// <param name="identityWorkID">Identificador de rastreabilidad de procesos (OBLIGATORIO)</param>
        /// <param name="pagingParams">Parametros de paginacion de datos(OPCIONAL)</param>
        /// <returns>Lista de ServicesPermissions</returns>
        public List<ServicePermission> GetServicePermissionByPermissionID(Guid permissionID, Guid identityWorkID, PagingParams pagingParams = null)
        {
            // Exact match on a single permission, not a substring or list test.
            Expression<Func<ServicePermission, bool>> expression = sp => sp.PermissionID == permissionID;
            var queryParams = SetQueryParams(expression.ToExpressionNode(), identityWorkID, pagingParams);
            return FindServicePermission(queryParams);
        }

        /// <summary>
        /// Obtiene lista de ServicesPermissions
        /// </summary>
        /// <param name="idList">GUIDs de los Permisos</param>
        /// <param name="identityWorkID">Identificador de rastreabilidad de procesos (OBLIGATORIO)</param>
        /// <param name="pagingParams">Parametros de paginacion de datos(OPCIONAL)</param>
        /// <returns>Lista de ServicesPermissions</returns>
        public List<ServicePermission> GetServicePermissionByPermissionID(List<Guid> idList, Guid identityWorkID, PagingParams pagingParams = null)
        {
            // Any relation whose PermissionID is in the list matches. An empty list matches none.
            Expression<Func<ServicePermission, bool>> expression = sp => idList.Contains(sp.PermissionID);
            var queryParams = SetQueryParams(expression.ToExpressionNode(), identityWorkID, pagingParams);
            return FindServicePermission(queryParams);
        }

        /// <summary>
        /// Obtiene lista de ServicesPermissions
        /// </summary>
        /// <param name="serviceID">ServiceID</param>
        /// <param name="identityWorkID">Identificador de rastreabilidad de procesos (OBLIGATORIO)</param>
        /// <param name="pagingParams">Parametros de paginacion de datos(OPCIONAL)</param>
        /// <returns>Lista de ServicesPermissions</returns>
        public List<ServicePermission> GetServicePermissionByServiceID(Guid serviceID, Guid identityWorkID, PagingParams pagingParams = null)
        {
            // Exact match on one service; the list overload below covers several.
            Expression<Func<ServicePermission, bool>> expression = sp => sp.ServiceID == serviceID;
            var queryParams = SetQueryParams(expression.ToExpressionNode(), identityWorkID, pagingParams);
            return FindServicePermission(queryParams);
        }

        /// <summary>
        /// Obtiene lista de ServicesPermissions
        /// </summary>
        /// <param name="idList">GUIDs de los Servicios</param>
        /// <param name="identityWorkID">Identificador de rastreabilidad de procesos (OBLIGATORIO)</param>
        /// <param name="pagingParams">Parametros de paginacion de datos(OPCIONAL)</param>
        /// <returns>Lista de ServicesPermissions</returns>
        public List<ServicePermission> GetServicePermissionByServiceID(List<Guid> idList, Guid identityWorkID, PagingParams pagingParams = null)
        {
            // Any relation whose ServiceID is in the list matches. An empty list matches none.
            Expression<Func<ServicePermission, bool>> expression = sp => idList.Contains(sp.ServiceID);
            var queryParams = SetQueryParams(expression.ToExpressionNode(), identityWorkID, pagingParams);
            return FindServicePermission(queryParams);
        }
        #endregion

        #endregion

        #region Update Services

        /// <summary>
        /// Actualiza los Servicios en base de datos
        /// </summary>
        /// <param name="ServiceList">Servicios a actualizar. Protocolo UpdateCatalogAttributes</param>
        /// <param name="identityWorkID">Identificador de rastreabilidad de procesos (OBLIGATORIO)</param>
        public void UpdateService(List<UpdateServiceAttributes> ServiceList, Guid identityWorkID)
        {
            // The list and trace ID go through the UpdateServiceParams constructor rather than
            // property setters as in the create methods.
            var parameters = new UpdateServiceParams(ServiceList, identityWorkID);

            var url = new Uri(permissionDomain + "api/Service/Update");
            CallService(url, parameters);
        }

        /// <summary>
        /// Actualiza el servicio en base de datos
        /// </summary>
        /// <param name="id">ID del servicio a actualizar</param>
        /// <param name="name">Nombre del servicio</param>
        /// <param name="description">Descripcion del servicio</param>
        /// <param name="statusID">Estatus del servicio</param>
        /// <param name="identityWorkID">Identificador de rastreabilidad de procesos (OBLIGATORIO)</param>
        public void UpdateService(Guid id, string name, string description, int statusID, Guid identityWorkID)
        {
            // The single update is wrapped in a one-element list so it goes through the same batch
            // endpoint and parameter type as the list overload.
            var serviceList = new List<UpdateServiceAttributes>
            {
                new UpdateServiceAttributes()
                {
                    ID = id,
                    Name = name,
                    Description = description,
                    StatusID = statusID
                }
            };

            var parameters = new UpdateServiceParams(serviceList, identityWorkID);

            var url = new Uri(permissionDomain + "api/Service/Update");
            CallService(url, parameters);
        }

        #endregion

        #region Update Permissions

        /// <summary>
        /// Actualiza los Permisos en base de datos
        /// </summary>
        /// <param name="permissionList">Permisos a actualizar</param>
        /// <param name="identityWorkID">Identificador de rastreabilidad de procesos (OBLIGATORIO)</param>
        public void UpdatePermissions(List<UpdatePermissionAttributes> permissionList, Guid identityWorkID)
        {
            // Built the same way as the service update, through the constructor, and posted to the
            // permission update route.
            var parameters = new UpdatePermissionParams(permissionList, identityWorkID);

            var url = new Uri(permissionDomain + "api/Permission/Update");
            CallService(url, parameters);
        }

        #endregion

        #region Automation

        /// <summary>
        /// Encuentra y deserializa una lista de permisos en base a su expresion
        /// </summary>
        /// <param name="queryParams">expresion de busqueda de permisos</param>
        /// <returns>Lista de permisos para su deserializacion</returns>
        private List<Permission.Schema.Permission> FindPermissions(QueryParams queryParams)
        {
            var url = new Uri(permissionDomain + "api/Permission/Find");
            string json = CallService(url, queryParams);
            // The Find response is a wrapper object, and only its Permissions list is handed back
            // to the caller.
            var jsonResponse = JsonSerializer.DeserializeObject<GetPermissionListResult>(json);

            return jsonResponse.Permissions;
        }

        /// <summary>
        /// Encuentra y deserializa una lista de Servicios en base a su expresion
        /// </summary>
        /// <param name="queryParams">expresion de busqueda de Servicios</param>
        /// <returns>Lista de Servicios para su deserializacion</returns>
        private List<Service> FindServices(QueryParams queryParams)
        {
            var url = new Uri(permissionDomain + "api/Service/Find");
            string json = CallService(url, queryParams);
            // Same wrapper shape as the permission search; only the Services list is returned.
            var jsonResponse = JsonSerializer.DeserializeObject<GetServiceListResult>(json);

            return jsonResponse.Services;
        }

        /// <summary>
        /// Encuentra y deserializa una lista de ServicePermissions en base a su expresion
        /// </summary>
        /// <param name="queryParams">Expresion de busqueda de ServicePermissions</param>
        /// <returns>Lista de ServicePermissions para su deserializacion</returns>
        private List<ServicePermission> FindServicePermission(QueryParams queryParams)
        {
            // ServicePermission searches go to the "Get" route, not "Find". That response is a
            // bare array rather than a wrapper.
            var url = new Uri(permissionDomain + "api/ServicePermission/Get");
            string json = CallService(url, queryParams);
            // No wrapper object here, unlike FindPermissions and FindServices.
            var servicePermissionList = JsonSerializer.DeserializeObject<List<ServicePermission>>(json);

            return servicePermissionList;
        }

        #endregion
    }
}
