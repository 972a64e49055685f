namespace LanvoDor.Storage.Schema.Constants
{
    /// <summary>
    /// Constants for schema handling; only the name of the platform type identifier is defined
    /// here.
    /// </summary>
    public class ConstantsSchema
    {
        /// <summary>
        /// Constante de CamelCase sbre el ID del tipo de plataforma
        /// </summary>
        public const string MSG_ID_NAME_TYPE_PLATFORM = "ID";
    }
}
