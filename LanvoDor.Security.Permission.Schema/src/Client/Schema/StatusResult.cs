namespace LanvoDor.Security.Permission.Client.Schema
{
    /// <summary>
    /// Status record keyed by an int, unlike the Guid keys of BaseResult.
    /// </summary>
    public class StatusResult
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
        /// Obtiene o establece el nombre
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
