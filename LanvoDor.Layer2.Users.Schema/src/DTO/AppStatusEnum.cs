namespace LanvoDor.Layer2.Users.Schema.DTO
{
    /// <summary>
    /// Contiene los valores de estatus de la App.
    /// </summary>
    public enum AppStatusEnum
    {
        /// <summary>
        /// La licencia está activa.
        /// </summary>
        Active = 1,

        /// <summary>
        /// La licencia está en Periodo de Evaluación.
        /// </summary>
        Evaluation,

        /// <summary>
        /// La licencia está expirada.
        /// </summary>
        Expired,

        /// <summary>
        /// La licencia no ha sido probada por el usuario dueño de la licencia.
        /// </summary>
        Untried,
    }
}
