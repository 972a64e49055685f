namespace LanvoDor.Storage.Schema.Constants
{
    /// <summary>
    /// Constantes de los estatus del repositorio
    /// </summary>
    public class ConstantsStatusRepository
    {
        /// <summary>
        /// Repositorio sin estatus definido
        /// </summary>
        public const int STATUS_REPOSITORY_NONE = 1;

        /// <summary>
        /// Repositorio activo
        /// </summary>
        public const int STATUS_REPOSITORY_ACTIVE = 2;

        /// <summary>
        /// Repositorio inactivo
        /// </summary>
        public const int STATUS_REPOSITORY_INACTIVE = 3;
    }
}
