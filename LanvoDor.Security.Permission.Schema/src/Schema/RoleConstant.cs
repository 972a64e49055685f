/*
 * Holds a fixed role type identifier shared as a compile-time constant.
 */
namespace LanvoDor.Security.Permission.Schema
{
	public class RoleConstant
    {
        /// <summary>
        /// Being const, this value is compiled into referencing assemblies, so changing it requires
        /// rebuilding them.
        /// </summary>
        public const int ID_ROLLE_TYPE_INTERNAL = 3;
    }
}
