namespace LanvoDor.Identity.ManageException
{
    /// <summary>
    /// Codes here use the 1242xxx range. The query texts repeat those in IdentityErrorConstants, so
    /// keep both copies worded alike.
    /// </summary>
    public static class UserInstanceErrorConstants
    {
        public const int QUERYFROMATERRORCODE = 1242004;

        public const int NOTFOUNDERRORCODE = 1242001;
        /// <summary>
        /// Ends with " : " so the caller appends the identity type name.
        /// </summary>
        public const string QUERY_TYPE_NOT_VALID = "La expresión Linq no corresponde al tipo de identidad especificado : ";
        public const string EXPRESSION_NOT_VALID = "El tipo de expresión es incorrecto, debe de ser una expresión Linq serializada";
        public const string QUERYEXPRESSIONDESERIALIZEDNULL = "La expresión de búsqueda se deserializó como null revisa la expresión, Tïp Usa JsonSerializer.SerializeObjectNewtonsoft para serializar expresiones de búsqueda";
        public const string NOTFOUNDERROR = "Instancia de usuario no encontrada";
    }
}
