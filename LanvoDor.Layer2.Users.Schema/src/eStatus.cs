namespace LanvoDor.Layer2.Users.Schema
{
    /// <summary>
    /// Enumerable que contiene los estatus de las invitaciones
    /// </summary>
    public enum eStatus
    {
        /// <summary>
        /// Invitacion con estatus pendiente, estado donde sera enviada a la cola de correos inmediatamente
        /// despues de haber sido guardada
        /// </summary>
        Pendiente = 1,

        /// <summary>
        /// Invitacion confirmada
        /// </summary>
        Confirmado = 2,

        /// <summary>
        /// Invitacion expirada
        /// </summary>
        Expirado = 3,

        /// <summary>
        /// Invitacion duplicada
        /// </summary>
        Duplicado = 4,

        /// <summary>
        /// Invitacion rechazada
        /// </summary>
        Rechazado = 5,

        /// <summary>
        /// Invitacion Inválida
        /// </summary>
        Invalido = 6
    }
}
