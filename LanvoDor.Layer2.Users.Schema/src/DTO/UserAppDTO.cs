namespace LanvoDor.Layer2.Users.Schema.DTO
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Una aplicación (servicio) que el usuario puede usar según sus licencias.
    /// </summary>
    public class UserAppDTO
    {
        /// <summary>
        /// Id del servicio de la aplicación.
        /// </summary>
        public Guid ServiceID { get; set; }

        /// <summary>
        /// Características de la aplicación que cubre la licencia.
        /// </summary>
        public List<string> Features { get; set; }

        /// <summary>
        /// Estatus de la aplicación en la licencia.
        /// </summary>
        public AppStatusEnum Status { get; set; }
    }
}
