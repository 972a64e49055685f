/*
 * Holds fixed values for the company layer: an application name, GUIDs in string form for a
 * service, permissions, a role, features and a manager role, a numeric role type and a list of
 * ordering fields.
 */
namespace LanvoDor.Platform.Layer2.Company.Schema.Constants
{
    public static class CompanyConstants
    {
        public const string APP_NAME = "CompanyL2";
        /// <summary>
        /// The GUID strings mix upper and lower case; Guid.Parse ignores case, but plain string
        /// comparison with them does not.
        /// </summary>
        public const string COMPANY_LAYER2_SERVICEID = "B6FB06DD-5B32-4F12-A598-3C7ADF56BD29";
        public const string CREATE_INSTANCE_PERMISSIONID = "E4DD417A-A1B2-4D33-A503-6632343C5999";
        public const string UPDATE_INSTANCE_PERMISSIONID = "777ee960-3d4c-4a3e-a932-8dd932c399d9";
        public const string DELETE_INSTANCE_PERMISSIONID = "3e330feb-d43e-4daa-a7b4-58d169d3d95f";
        public const string CREATE_COMPANY_PERMISSIONID = "4a30e641-8e2c-4645-b353-66c30d7aebbb";
        public const string GET_INSTANCE_PERMISSIONID = "866B74D6-E064-4852-B0D8-873E5FBBD197";
        public const string LICENSE_ADMIN_ROLEID = "E23C6F02-9E94-4551-9B49-2A655A503C59";
        public const string INSTANCES_FEATUREID = "99342D64-D6D2-4E0B-8F7E-8911C0E7F0AB";
        public const string VALIDITY_FEATURE = "6B2AD8CE-E41A-447D-9654-EF86ADA60E2D";
        public const string MANAGERROLEID = "D83BE32E-3968-403C-895C-2BEC91172851";
        public const int APPLICATIONROLETYPE = 4;
        /// <summary>
        /// An array cannot be const, so this is a static field whose elements can be reassigned at
        /// run time.
        /// </summary>
        public static string[] INSTANCEORDERESPARAMS = {"Favorite", "Instance.Company.Code", "Instance.Name"};
    }
}
