namespace LanvoDor.Storage.Schema.Constants
{
    /// <summary>
    /// Constantes que indican los estados históricos de la configuración
    /// </summary>
    public class ConstantsStatusConfiguration
    {

        /// <summary>
        /// Constante al estatus inicial de la configuración.
        /// </summary>
        public const int STATUS_CONFIG_NONE = 1;

        /// <summary>
        /// Configuración activa
        /// </summary>
        public const int STATUS_CONFIG_ACTIVE = 2;

        /// <summary>
        /// Configuración Inactiva
        /// </summary>
        public const int STATUS_CONFIG_INACTIVE = 3;



    }
}
