namespace LanvoDor.Security.Permission.Client.Schema
{
    /// <summary>
    /// Permission record; PermissionTypeID is an int key, PermissionType the nested record.
    /// </summary>
    public class PermissionResult : BaseResult
    {
        /// <summary>
        /// Obtiene o establece el ID del tipo de permiso
        /// </summary>
        /// <value>
        /// El ID del tipo de permiso
        /// </value>
        public int PermissionTypeID
        {
            get;
            set;
        }

        /// <summary>
        /// Obtiene o establece el tipo de permiso
        /// </summary>
        /// <value>
        /// El tipo de permiso
        /// </value>
        public PermissionTypeResult PermissionType
        {
            get;
            set;
        }
    }
}
