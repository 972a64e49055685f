using LanvoDor.Common.Base.Schema.Parameters.Base;
using LanvoDor.Common.Library.Public;
using LanvoDor.Security.Permission.Schema;
using Serialize.Linq.Extensions;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace LanvoDor.Security.Permission.Client
{
    /// <summary>
    /// Class for controls access to services layer.
    /// </summary>
    public class RoleClient : BasePermissionClient
    {

        #region Constructors

        public RoleClient(string authorizationHeader) : base(authorizationHeader)
        {

        }

        public RoleClient(string domain, string authorizationheader) : base( domain, authorizationheader)
        {

        }
        #endregion Constructors

        #region Queries

        /// <summary>
        /// Method to get roles that have permission over a specific service for specific owner identity
        /// </summary>
        /// <param name="expression"></param>
        /// <param name="identityWorkID"></param>
        /// <param name="pagingParams"></param>
        /// <returns></returns>
        public List<RoleServicePermission> GetRoleServicePermissions(string expression, Guid identityWorkID, PagingParams pagingParams = null)
        {
            // The expression text is handed to SetQueryParams as given. It must already be in the
            // form the service reads, because nothing here parses or checks it.
            return FindRoleServicePermission(SetQueryParams(expression, identityWorkID, pagingParams));
        }

        /// <summary>
        /// Method to get roles with default permissions.
        /// </summary>
        /// <param name="roleID"></param>
        /// <param name="identityWorkID"></param>
        /// <param name="pagingParams"></param>
        /// <returns></returns>
        public List<RoleServicePermission> GetRoleServicePermissionsByRoleID(Guid roleID, Guid identityWorkID, PagingParams pagingParams = null)
        {
            Expression<Func<RoleServicePermission, bool>> specification = r =>
                r.RoleID == roleID;
            // ToExpressionNode turns the lambda into a serializable tree instead of running it
            // here. The captured roleID goes out as a value inside that tree, and the permissions
            // service applies the filter.
            var query = SetQueryParams(specification.ToExpressionNode(), identityWorkID, pagingParams);
            return FindRoleServicePermission(query);
        }

        public List<RoleServicePermission> GetRoleServicePermissionsByRoleID(List<Guid> idList, Guid identityWorkID, PagingParams pagingParams = null)
        {
            // idList is captured into the serialized filter. Every ID in the list travels in the
            // request, so the payload grows with the list. An empty list gives a filter that no
            // row can pass.
            Expression<Func<RoleServicePermission, bool>> specification = r =>
                idList.Contains(r.RoleID);
            var query = SetQueryParams(specification.ToExpressionNode(), identityWorkID, pagingParams);
            return FindRoleServicePermission(query);
        }

        /// <summary>
        /// Method to get roles with permission about a given service
        /// </summary>
        /// <param name="serviceID"></param>
        /// <param name="identityWorkID"></param>
        /// <param name="pagingParams"></param>
        /// <returns></returns>
        public List<RoleServicePermission> GetRoleServicePermissionsByServiceID(Guid serviceID, Guid identityWorkID, PagingParams pagingParams = null)
        {
            // This filter goes through the ServicePermission navigation. An entry matches only
            // through the ServiceID of its related ServicePermission, not through a field on
            // RoleServicePermission itself.
            Expression<Func<RoleServicePermission, bool>> specification = r =>
               r.ServicePermission.ServiceID == serviceID;
            var query = SetQueryParams(specification.ToExpressionNode(), identityWorkID, pagingParams);
            return FindRoleServicePermission(query);
        }

        public List<RoleServicePermission> GetRoleServicePermissionsByServiceID(List<Guid> idList, Guid identityWorkID, PagingParams pagingParams = null)
        {
            // Same list rule as the role ID overload: every ID is sent, and an empty list matches
            // nothing.
            Expression<Func<RoleServicePermission, bool>> specification = r =>
                idList.Contains(r.ServicePermission.ServiceID);
            var query = SetQueryParams(specification.ToExpressionNode(), identityWorkID, pagingParams);
            return FindRoleServicePermission(query);
        }

        /// <summary>
        /// Method to get the roles with permission about a specific service owned by a given identity
        /// </summary>
        /// <param name="ownerID"></param>
        /// <param name="identityWorkID"></param>
        /// <param name="pagingParams"></param>
        /// <returns></returns>
        public List<RoleServicePermission> GetRoleServicePermissionsByOwnerID(Guid ownerID,Guid identityWorkID, PagingParams pagingParams = null)
        {
            Expression<Func<RoleServicePermission, bool>> specification = r =>
               r.OwnerID == ownerID;
            var query = SetQueryParams(specification.ToExpressionNode() ,identityWorkID , pagingParams);
            return FindRoleServicePermission(query);
        }

        /// <summary>
        /// Method to get roles
        /// </summary>
        /// <param name="expression"></param>
        /// <param name="identityWorkID"></param>
        /// <param name="pagingParams"></param>
        /// <returns></returns>
        public List<Role> GetRoles(string expression, Guid identityWorkID, PagingParams pagingParams = null)
        {
            return FindRoles(SetQueryParams(expression, identityWorkID, pagingParams));
        }

        /// <summary>
        /// Method to get roles by name
        /// </summary>
        /// <param name="name"></param>
        /// <param name="identityWorkID"></param>
        /// <param name="pagingParams"></param>
        /// <returns></returns>
        public List<Role> GetRolesByName(string name, Guid identityWorkID, PagingParams pagingParams = null)
        {

            // Contains is a substring test, so "Adm" also matches longer names holding it. Case
            // handling is up to the service that evaluates the tree.
            Expression<Func<Role, bool>> specification = r =>
            r.Name.Contains(name);
            var query = SetQueryParams(specification.ToExpressionNode(), identityWorkID, pagingParams);
            return FindRoles(query);
            
        }
        /// <summary>
        /// Method to get roles by type
        /// </summary>
        /// <param name="type"></param>
        /// <param name="identityWorkID"></param>
        /// <param name="pagingParams"></param>
        /// <returns></returns>
        public List<Role> GetRolesByType(PermissionEnums.RoleType type,Guid identityWorkID, PagingParams pagingParams = null)
        {

            // RoleTypeID is compared as an int, so the enum is cast before it is captured into the
            // filter.
            Expression<Func<Role, bool>> specification = r =>
            r.RoleTypeID == (int)type;

            var query = SetQueryParams(specification.ToExpressionNode(), identityWorkID, pagingParams);
            return FindRoles(query);

        }
        /// <summary>
        /// Method to get roles created for a specific owner identity
        /// </summary>
        /// <param name="ownerID"></param>
        /// <param name="identityWorkID"></param>
        /// <param name="pagingParams"></param>
        /// <returns></returns>
        public List<Role> GetRolesByOwner(Guid ownerID, Guid identityWorkID, PagingParams pagingParams = null)
        {
            Expression<Func<Role, bool>> specification = r =>
               r.OwnerID == ownerID;

            var query = SetQueryParams(specification.ToExpressionNode(), identityWorkID, pagingParams);
            return FindRoles(query);
        }
        /// <summary>
        /// Method to get roles by a given role ID
        /// </summary>
        /// <param name="idList"></param>
        /// <param name="identityWorkID"></param>
        /// <param name="pagingParams"></param>
        /// <returns></returns>
        public List<Role> GetRolesByID(List<Guid> idList,Guid identityWorkID, PagingParams pagingParams = null)
        {
            // An empty idList gives an empty filter match, not all roles.
            Expression<Func<Role, bool>> specification = r =>
               idList.Contains(r.ID);
            var query = SetQueryParams(specification.ToExpressionNode(), identityWorkID, pagingParams);
            return FindRoles(query);

        }
        /// <summary>
        /// Method to get roles by a given role ID
        /// </summary>
        /// <param name="roleID"></param>
        /// <param name="identityWorkID"></param>
        /// <param name="pagingParams"></param>
        /// <returns></returns>
        public List<Role> GetRolesByID(Guid roleID, Guid identityWorkID, PagingParams pagingParams = null)
        {         
            Expression<Func<Role, bool>> specification = r =>
            r.ID == roleID;

            var query = SetQueryParams(specification.ToExpressionNode(), identityWorkID, pagingParams);
            return FindRoles(query);
        }

        /// <summary>
        /// Method to get IdentityRole from expression
        /// </summary>
        /// <param name="identityID"></param>
        /// <param name="expression"></param>
        /// <returns></returns>
        public List<IdentityRole> GetIdentityRoles(Guid identityID,string expression)
        {
           
            // Unlike the other lookups, this one does not go through SetQueryParams. It sends no
            // identityWorkID and no paging, only the raw expression and the identity it applies
            // to.
            var identityRoleParams = new IdentityRoleGettingParams
            {
                Query = expression,
                IdentityID = identityID
            };
            // The URL is built by plain concatenation, so permissionDomain must end with a slash.
            // Without it, "api" runs into the host or path. new Uri throws when the result is not
            // an absolute URI.
            var json = CallService(new Uri($"{permissionDomain}api/IdentityRole/GetRolesFromIdentity"), identityRoleParams);
            var identityRoles = JsonSerializer.DeserializeObject<List<IdentityRole>>(json);
            return identityRoles;
        }

        /// <summary>
        /// Method to find identity roles from expressio
        /// </summary>
        /// <param name="expression"></param>
        /// <param name="identityWorkID"></param>
        /// <param name="pagingParams"></param>
        /// <returns></returns>
        public List<IdentityRole> FindIdentityRoles(string expression ,Guid identityWorkID, PagingParams pagingParams = null)
        {
            return FindIdentityRole(SetQueryParams(expression,identityWorkID, pagingParams));
        }

        /// <summary>
        /// Method to get identity roles by a given role ID
        /// </summary>
        /// <param name="roleID"></param>
        /// <param name="identityWorkID"></param>
        /// <param name="pagingParams"></param>
        /// <returns></returns>
        public List<IdentityRole> GetIdentityRolesByRoleID(Guid roleID, Guid identityWorkID, PagingParams pagingParams = null)
        {
            Expression<Func<IdentityRole, bool>> specification = r =>
                r.RoleID == roleID;

            var query = SetQueryParams(specification.ToExpressionNode(), identityWorkID, pagingParams);
            return FindIdentityRole(query);
        }

        public List<IdentityRole> GetIdentityRolesByRoleID(List<Guid> idList, Guid identityWorkID, PagingParams pagingParams = null)
        {
            // Captured idList is serialized with its current contents. An empty list matches no
            // identity roles.
            Expression<Func<IdentityRole, bool>> specification = r =>
                idList.Contains(r.RoleID);
            var query = SetQueryParams(specification.ToExpressionNode(), identityWorkID, pagingParams);
            return FindIdentityRole(query);
        }

        /// <summary>
        /// Method to get identity roles from Identity with owner
        /// </summary>
        /// <param name="ownerID"></param>
        /// <param name="identityWorkID"></param>
        /// <param name="pagingParams"></param>
        /// <returns></returns>
        public List<IdentityRole> GetIdentityRolesByOwner(Guid ownerID, Guid identityWorkID, PagingParams pagingParams = null)
        {
            Expression<Func<IdentityRole, bool>> specification = r =>
               r.OwnerID == ownerID;
            var query = SetQueryParams(specification.ToExpressionNode(), identityWorkID, pagingParams);
            return FindIdentityRole(query);
        }

        /// <summary>
        /// Method to get identity roles from identity accordding to owner 
        /// </summary>
        /// <param name="identityID"></param>
        /// <param name="ownerID"></param>
        /// <param name="identityWorkID"></param>
        /// <param name="pagingParams"></param>
        /// <returns></returns>
        public List<IdentityRole> GetIdentityRolesByIdentityAndOwner(Guid identityID, Guid ownerID, Guid identityWorkID, PagingParams pagingParams = null)
        {
            // Both conditions must hold. A role the identity holds under another owner is left
            // out.
            Expression<Func<IdentityRole, bool>> specification = r =>
               r.OwnerID == ownerID && r.IdentityID == identityID;
            var query = SetQueryParams(specification.ToExpressionNode(), identityWorkID, pagingParams);
            return FindIdentityRole(query);
        }
        #endregion Queries

        #region Commands
        public void AddPermissionToRole(Guid roleID,Guid ownerID, Guid serviceID, List<PermissionToRelateParams> permissionList, Guid identityWorkID)
        {
            // The permissions in permissionList are tied to one role, one service and one owner in
            // a single request.
            var rolePermissionParams = new RoleServicePermissionParams
            {
                OwnerIdentityID = ownerID,
                IdentityWorkID = identityWorkID,
                RoleID = roleID,
                ServiceID = serviceID,
                PermissionsToRelate = permissionList
            };

            var json = CallService(new Uri($"{permissionDomain}api/RoleServicePermission/Add"), rolePermissionParams);
        }
        public void AddRoleToIdentity(Guid identityID,Guid identityWorkID, List<RoleToRelate> rolesToRelate)
        {
            // Add, Enable and Disable send the same parameter shape and differ only in the
            // endpoint they post to.
            IdentityRoleParams identityRoleParams = SetIdentityRoleParams(identityID,identityWorkID,rolesToRelate);

            var json = CallService(new Uri($"{permissionDomain}api/IdentityRole/Add"), identityRoleParams);
        }
        public void EnableRoleToIdentity(Guid identityID, Guid identityWorkID, List<RoleToRelate> rolesToRelate)
        {
            IdentityRoleParams identityRoleParams = SetIdentityRoleParams(identityID, identityWorkID, rolesToRelate);

            var json = CallService(new Uri($"{permissionDomain}api/IdentityRole/Enable"), identityRoleParams);
        }
        public void DisableRoleToIdentity(Guid identityID, Guid identityWorkID, List<RoleToRelate> rolesToRelate)
        {
            IdentityRoleParams identityRoleParams = SetIdentityRoleParams(identityID, identityWorkID, rolesToRelate);

            var json = CallService(new Uri($"{permissionDomain}api/IdentityRole/Disable"), identityRoleParams);
        }

        #endregion Commands

        #region Private

        /// <summary>
        /// The list is placed into the request as given, with no copy, filtering or duplicate
        /// removal.
        /// </summary>
        private IdentityRoleParams SetIdentityRoleParams(Guid identityID, Guid identityWorkID, List<RoleToRelate> rolesToRelate)
        {
            var identityRoleParams = new IdentityRoleParams
            {
                IdentityID = identityID,
                IdentityWorkID = identityWorkID,
                RolesToRelate = rolesToRelate

            };
            return identityRoleParams;
        }
        private List<Role> FindRoles(QueryParams queryParams)
        {
            // Roles use the Find endpoint, while identity roles use Get and role service
            // permissions use GetFromRole. Each private finder is bound to its own route.
            var json = CallService(new Uri($"{permissionDomain}api/Role/Find"), queryParams);
            var roles = JsonSerializer.DeserializeObject<List<Role>>(json);
            return roles;
        }

        private List<IdentityRole> FindIdentityRole(QueryParams queryParams)
        {
            var json = CallService(new Uri($"{permissionDomain}api/IdentityRole/Get"),queryParams);
            var identityRole = JsonSerializer.DeserializeObject<List<IdentityRole>>(json);
            return identityRole;        
        }

        private List<RoleServicePermission> FindRoleServicePermission(QueryParams queryParams)
        {
            // Every RoleServicePermission query is posted here, whatever it filters on: role,
            // service, owner or raw expression.
            var json = CallService(new Uri($"{permissionDomain}api/RoleServicePermission/GetFromRole"), queryParams);
            var roleServicePermission = JsonSerializer.DeserializeObject<List<RoleServicePermission>>(json); ;
            return roleServicePermission;
        }
        #endregion

    }
}
