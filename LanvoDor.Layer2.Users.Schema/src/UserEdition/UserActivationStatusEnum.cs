namespace LanvoDor.Layer2.Users.Schema.UserEdition
{
    /// <summary>
    /// Clase tipo enum para contener los tipos de activación y desactivación de usuarios en las instancias
    /// </summary>
    public enum UserActivationStatusEnum
    {
        /// <summary>
        /// Activar
        /// </summary>
        Activate = 1,

        /// <summary>
        /// Desactivar
        /// </summary>
        Deactivate
    }
}
