namespace LanvoDor.Security.Permission.Client.Schema
{
    /// <summary>
    /// Role type record keyed by an int.
    /// </summary>
    public class RoleTypeResult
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
        /// Obtiente o establece el nombre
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
