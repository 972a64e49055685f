/*
 * Groups enums for permission type, role type and status; each starts at 1, so a default value of
 * 0 matches no member.
 */
namespace LanvoDor.Security.Permission.Schema
{
    public class PermissionEnums
    {
        public enum PermissionType
        {
            Platform = 1,
            Application = 2
        }

        public enum RoleType
        {
            Admin = 1,
            User = 2,
            Internal = 3
        }

        public enum Status
        {
            Active = 1,
            Inactive = 2
        }
    }
}
