namespace LanvoDor.Layer2.Users.Schema.DTO
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Una licencia a la que el usuario tiene acceso, con las aplicaciones que incluye.
    /// </summary>
    public class LicensesInfoDTO
    {
        /// <summary>
        /// Id de la licencia.
        /// </summary>
        public Guid LicenseID { get; set; }

        /// <summary>
        /// Código de la licencia.
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Indica si el usuario es el dueño de la licencia.
        /// </summary>
        public bool IsOwner { get; set; }

        /// <summary>
        /// Correo del dueño de la licencia.
        /// </summary>
        public string OwnerEmail { get; set; }

        /// <summary>
        /// Aplicaciones que incluye la licencia.
        /// </summary>
        public List<UserAppDTO> Apps { get; set; }
    }
}
