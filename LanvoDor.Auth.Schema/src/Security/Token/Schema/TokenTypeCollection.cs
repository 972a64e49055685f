namespace LanvoDor.Security.Token.Schema
{
    /// <summary>
    /// Especifica el tipo de token de seguridad
    /// </summary>
    public class TokenTypeCollection
    {
        #region Enumeraciones

        /// <summary>
        /// Especifica el tipo de token de seguridad
        /// </summary>
        public enum TokenType
        {
            /// <summary>
            /// Token de identidad
            /// </summary>
            Identity = 0,

            /// <summary>
            /// Token de servicio
            /// </summary>
            Service = 1
        }
        #endregion
    }
}
