namespace LanvoDor.Layer2.Users.Schema.UserEdition
{
    using System;

    /// <summary>
    /// Objeto que se emplea para la modificación de los roles seleccionados mediante la edición
    /// múltiple de usuarios.
    /// </summary>
    public class InstanceRoleDTO
    {
        /// <summary>
        /// Constructor por omisión.
        /// </summary>
        public InstanceRoleDTO()
        {
        }

        /// <summary>
        /// Constructor a partir de la instancia y el rol.
        /// </summary>
        /// <param name="instanceid">Id de la instancia.</param>
        /// <param name="roleid">Id del rol.</param>
        public InstanceRoleDTO(Guid instanceid, Guid roleid)
        {
            // Both ids are copied unchanged, with no check; Guid.Empty is accepted for either.
            this.RoleID = roleid;
            this.InstanceID = instanceid;
        }

        /// <summary>
        /// Id de la instancia.
        /// </summary>
        public Guid InstanceID { get; set; }

        /// <summary>
        /// Id del Rol.
        /// </summary>
        public Guid RoleID { get; set; }
    }

    /// <summary>
    /// Esta clase representa el estatus de una instancia que será modificada en la edición
    /// múltiple de usuarios.
    /// </summary>
    public class InstanceStatusDTO
    {
        /// <summary>
        /// Constructor por omisión.
        /// </summary>
        public InstanceStatusDTO()
        {
        }

        /// <summary>
        /// Constructor a partir de la instancia y el estatus.
        /// </summary>
        /// <param name="instanceid">Id de la instancia.</param>
        /// <param name="status">
        /// Estatus al que será modificado en la instancia.
        /// </param>
        public InstanceStatusDTO(Guid instanceid, UserActivationStatusEnum status)
        {
            // The status is stored as given; no check is made that the enum value is defined.
            this.InstanceID = instanceid;
            this.Status = status;
        }

        /// <summary>
        /// Id de la instancia.
        /// </summary>
        public Guid InstanceID { get; set; }

        /// <summary>
        /// Estatus del usuario en la instancia.
        /// </summary>
        public UserActivationStatusEnum Status { get; set; }
    }
}
