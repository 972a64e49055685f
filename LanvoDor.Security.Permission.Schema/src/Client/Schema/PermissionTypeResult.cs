namespace LanvoDor.Security.Permission.Client.Schema
{
    /// <summary>
    /// Permission type record keyed by an int.
    /// </summary>
    public class PermissionTypeResult
    {
        /// <summary>
        /// Obtiene o establece el ID
        /// </summary>
        /// <value>
        /// El ID
        /// </value>
        public int ID
        {
            get;
            set;
        }

        /// <summary>
        /// Obtiene o stablece el nombre
        /// </summary>
        /// <value>
        /// El nombre
        /// </value>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Obtiene o establece la descripción
        /// </summary>
        /// <value>
        /// La descripción
        /// </value>
        public string Description
        {
            get;
            set;
        }
    }
}
