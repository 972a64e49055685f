namespace QuabeTix.Backup.Core.Utils
{
    /// <summary>
    /// Define la estructura de un mensaje de respuesta
    /// </summary>
    public class ResponseMessage
    {

        /// <summary>
        /// Mensaje que se genera en la respuesta
        /// </summary>
        public string message { get; set; }

        /// <summary>
        /// Tipo de mensaje
        /// </summary>
        public MessageType type { get; set; }
    }
}
