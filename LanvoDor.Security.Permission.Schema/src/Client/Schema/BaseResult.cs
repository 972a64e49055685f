using System;

namespace LanvoDor.Security.Permission.Client.Schema
{
    /// <summary>
    /// Common shape of stored results; it has no contract attributes, so serializers use their
    /// default rules.
    /// </summary>
    public class BaseResult
    {
        /// <summary>
        /// Obtiene o establece el ID
        /// </summary>
        /// <value>
        /// El ID
        /// </value>
        public Guid ID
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

        /// <summary>
        /// Obtiene o establece el status
        /// </summary>
        /// <value>
        /// El status
        /// </value>
        public StatusResult Status
        {
            // Status is the nested record; StatusID is the key, and both can be filled
            // independently.
            get;
            set;
        }

        /// <summary>
        /// Obtiene o establece el ID del status
        /// </summary>
        /// <value>
        /// El ID del status
        /// </value>
        public int StatusID
        {
            get;
            set;
        }

        /// <summary>
        /// Obtiene o establece la fecha de creación
        /// </summary>
        /// <value>
        /// La fecha de creación
        /// </value>
        public DateTime CreationDate
        {
            // DateTime default is DateTime.MinValue when not set.
            get;
            set;
        }
    }
}
