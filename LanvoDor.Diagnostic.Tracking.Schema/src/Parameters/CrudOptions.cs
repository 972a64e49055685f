namespace LanvoDor.Diagnostic.Tracking.Schema.Parameters
{
    /// <summary>
    /// Lista de opciones disponibles para establecer en el parámetro
    /// Option del request.
    /// </summary>
    public enum CrudOptions
    {
        /// <summary>
        /// Explicit values are part of the contract. Renumbering them changes what existing
        /// requests mean.
        /// </summary>
        Create = 0,
        Update = 1,
        Delete = 2
    };
}
