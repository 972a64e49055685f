/*
 * Holds the relative endpoint paths and action names the permission client uses to build request
 * addresses. Every endpoint ends in a slash, so an action name can be appended directly. Several
 * action constants share one value, such as "Find", "Add", "Get" and "Update", because the
 * endpoint they are paired with decides which API handles them.
 */
namespace LanvoDor.Security.Permission.Client
{
    public class ServiceConstants
    {
        /// <summary>
        /// The service-permission endpoint sits before the other sections and has no section
        /// comment of its own.
        /// </summary>
        public const string SERVICEPERMISSIONS_ENDPOINT = "api/ServicePermission/";
        // Constantes del API Permission

        public const string PERMISSIONS_ENDPOINT = "api/Permission/";

        // Constantes del API Service

        public const string SERVICE_ENDPOINT = "api/Service/";

        // Constantes del API RoleServicePermission

        public const string ROLESERVICEPERMISSIONS_ENDPOINT = "api/RoleServicePermission/";

        // Constantes del API Role

        public const string ROLE_ENDPOINT = "api/Role/";

        // Constantes del API IdentityRole

        public const string IDENTITYROLE_ENDPOINT = "api/IdentityRole/";

        // Constantes del API ResourceServicePermission

        public const string RESOURCESERVICEPERMISSIONS_ENDPOINT = "api/ResourceServicePermission/";
        
        // Acciones comunes
            
        public const string FIND_SERVICE = "Find";

        /// <summary>
        /// Only this constant and CREATE_PERMISSIONS map to "Create".
        /// </summary>
        public const string CREATE_SERVICES = "Create";

        public const string UPDATE_SERVICE = "Update";

        public const string FIND_PERMISSIONS = "Find";

        public const string CREATE_PERMISSIONS = "Create"; 

        public const string DELETE_PERMISSIONS = "Delete";

        public const string ADD_SERVICEPERMISSION = "Add";

        public const string GET_SERVICEPERMISSION = "Get";

        /// <summary>
        /// Like GET_ROLESERVICEPERMISSION and GET_ROLESFROMIDENTITY, this is a compound action name
        /// rather than a plain verb.
        /// </summary>
        public const string GET_PERMISSIONFROMSERVICE = "GetPermissionFromService";

        public const string ADD_ROLESERVICEPERMISSION = "Add";

        public const string GET_ROLESERVICEPERMISSION = "GetFromRole";

        public const string FIND_ROLES = "Find";

        public const string ADD_IDENTITYROLE = "Add";

        public const string ENABLE_IDENTITYROLE = "Enable";

        public const string DISABLE_IDENTITYROLE = "Disable";

        public const string GET_ROLESFROMIDENTITY = "GetRolesFromIdentity";

        public const string GET_IDENTITYROLE = "Get";

        /// <summary>
        /// Has the same value as UPDATE_SERVICE but is not tied to one endpoint.
        /// </summary>
        public const string UPDATE = "Update";
    }
}
