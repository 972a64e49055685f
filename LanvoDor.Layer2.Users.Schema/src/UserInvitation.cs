namespace LanvoDor.Layer2.Users.Schema
{
    using LanvoDor.Common.Base.Schema;
    using System;
    using System.Runtime.Serialization;
    using System.ComponentModel.DataAnnotations;
    using System.Collections.Generic;
    using System.Security.Cryptography;

    /// <summary>
    /// Invitation of an e-mail address to a resource, holding one detail per instance and role.
    /// </summary>
    [Serializable]
    [DataContract]
    public class UserInvitation : BaseEntity
    {
        /// <summary>
        /// Backing field so that a change of StatusID can also drop the loaded Status.
        /// </summary>
        private int statusID;

        /// <summary>
        /// Starts as an empty set, never null, so details can be added without a null check.
        /// </summary>
        [DataMember]
        public ICollection<UserInvitationDetail> Details { get; set; } = new HashSet<UserInvitationDetail>();

        /// <summary>
        /// Constructor por omisión
        /// </summary>
        public UserInvitation()
        {
            this.ID = Guid.NewGuid();
            // Each new invitation gets its own random code at construction.
            this.InvitationCode = NewInvitationCode();
            this.StatusID = 1;
            this.CreationDate = DateTime.UtcNow;
            // Seven days after creation in UTC; the public constructor replaces it with the
            // caller's date.
            this.ExpirationDate = DateTime.UtcNow.AddDays(7); // El tiempo de garcia inicial es de 7 días apartir de la fecha de creación.
            this.ConfirmationDate = null;
            this.ResetDate = null;
            this.InvitedID = null;
            // Local time here, while CreationDate and ExpirationDate use UtcNow, so the two kinds
            // of date cannot be compared directly.
            base.Timestamp = DateTime.Now;
            this.AllInstances = false;
        }

        /// <summary>
        /// Same scheme as the verify codes, 16 random bytes as 32 hex characters, but lowercase;
        /// comparisons of codes must match that case.
        /// </summary>
        private static string NewInvitationCode()
        {
            var bytes = new byte[16];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }
            return BitConverter.ToString(bytes).Replace("-", string.Empty).ToLowerInvariant();
        }

        /// <summary>
        /// Constructor de la invitación a usuario.
        /// </summary>
        /// <param name="eMail">Variable que contiene el email a invitar</param>
        /// <param name="sourceID">Variable que contiene la fuente del recurso</param>
        /// <param name="resourceID">Variable que contiene el recurso al que se invita</param>
        /// <param name="name">Nombre del invitado</param>
        /// <param name="lastName">Apellido paterno del invitado</param>
        /// <param name="secondLastName">Apellido materno del invitado</param>
        /// <param name="expirationDate">Fecha de expiración</param>
        /// <param name="allIntances">Indica si ha sido invitado a todas las instancias</param>
        public UserInvitation(
            string eMail,
            Guid sourceID,
            Guid resourceID,
            string name,
            string lastName,
            string secondLastName,
            DateTime expirationDate,
            bool allIntances = false)
            : this()
        {
            this.EMail = eMail;
            this.SourceID = sourceID;
            this.ResourceID = resourceID;
            this.Name = name;
            this.LastName = lastName;
            this.SecondLastName = secondLastName;
            this.ExpirationDate = expirationDate;
            // Timestamp is set again in local time after the chained constructor has already set
            // it.
            base.Timestamp = DateTime.Now;
            this.AllInstances = allIntances;
        }

        /// <summary>
        /// Código alfanumérico de invitación, generado aleatoriamente al crear el registro.
        /// </summary>
        [DataMember, Required]
        public string InvitationCode { get; set; }

        /// <summary>
        /// Id del estatus de la invitación (Pendiente | Confirmada) 
        /// </summary>
        [DataMember, Required]
        public int StatusID
        {
            get { return this.statusID; }
            set
            {
                // Only a real change clears Status, so setting the same id keeps the loaded
                // Status; the new id is then not contradicted by a stale Status object.
                if (this.statusID != value)
                {
                    this.Status = null;
                    statusID = value;
                }
            }
        }

        /// <summary>
        /// Estatus de la invitación.
        /// </summary>
        [DataMember, Required]
        public Status Status { get; set; }

        /// <summary>
        /// Fecha de creación de la invitación.
        /// </summary>
        [DataMember, Required]
        public DateTime CreationDate { get; set; }

        /// <summary>
        /// Fecha de restablecimiento de la invitación.
        /// </summary>
        [DataMember, Required]
        public DateTime? ResetDate { get; set; }

        /// <summary>
        /// Fecha de confirmación de la invitación.
        /// </summary>
        [DataMember, Required]
        public DateTime? ConfirmationDate { get; set; }

        /// <summary>
        /// Correo electrónico invitado
        /// </summary>
        [DataMember, Required]
        public string EMail { get; set; }

        /// <summary>
        /// Id del invitado lo cual es nulo hasta confirmación de la invitación.
        /// </summary>
        [DataMember]
        public Guid? InvitedID { get; set; }

        /// <summary>
        /// Obtiene o establece el origen del permiso asignado al usuario.
        /// </summary>
        [DataMember, Required]
        public Guid SourceID { get; set; }

        /// <summary>
        /// ID de instancia.
        /// </summary>
        [DataMember, Required]
        public Guid ResourceID { get; set; }

        /// <summary>
        /// ID de Rol.
        /// </summary>
        [DataMember, Required]
        public Guid RoleID { get; set; }

        /// <summary>
        /// False unless the caller asks for it; the default constructor and the optional parameter
        /// both leave it false.
        /// </summary>
        [DataMember, Required]
        public bool AllInstances { get; set; }

        [DataMember, Required]
        public string Name { get; set; }

        [DataMember, Required]
        public string LastName { get; set; }

        [DataMember, Required]
        public string SecondLastName { get; set; }

        [DataMember, Required]
        public DateTime ExpirationDate { get; set; }
    }

    /// <summary>
    /// One instance and role pair inside an invitation.
    /// </summary>
    [Serializable]
    [DataContract]
    public class UserInvitationDetail : BaseEntity
    {
        /// <summary>
        /// Backing field so that a change of StatusID can also drop the loaded Status.
        /// </summary>
        private int statusID;

        /// <summary>
        /// No ID is assigned here, unlike UserInvitation.
        /// </summary>
        public UserInvitationDetail()
        {
            base.Timestamp = DateTime.UtcNow;
            this.CreationDate = DateTime.UtcNow;
            // Status 1 is the pending state.
            this.StatusID = 1; // Pendiente
        }

        /// <summary>
        /// Constructor de la invitación a usuario.
        /// </summary>
        /// <param name="instanceID">Variable que contiene el identificador de la instancia.</param>
        /// <param name="roleID">"Variable que contiene el identificador del rol.</param>
        public UserInvitationDetail(
            Guid instanceID,
            Guid roleID,
            int statusID = 1)
            : this()
        {
            this.InstanceID = instanceID;
            this.RoleID = roleID;
            // Assigned after the default constructor has set 1, so another value replaces it and
            // also clears Status.
            this.StatusID = statusID;
        }

        /// <summary>
        /// Constructor de la invitación a usuario.
        /// </summary>
        /// <param name="userInvitationID">Variable que contiene el identificador de la invitación.</param>
        /// <param name="instanceID">Variable que contiene el identificador de la instancia.</param>
        /// <param name="roleID">"Variable que contiene el identificador del rol.</param>
        public UserInvitationDetail(
            Guid userInvitationID,
            Guid instanceID,
            Guid roleID,
            int statusID = 1)
            : this(
                  instanceID,
                  roleID,
                  statusID)
        {
            // Only this overload sets the parent id; the others leave it Guid.Empty.
            this.UserInvitationID = userInvitationID;
        }

        [DataMember, Required]
        public Guid UserInvitationID { get; set; }

        [DataMember, Required]
        public Guid InstanceID { get; set; }

        [DataMember, Required]
        public Guid RoleID { get; set; }

        [DataMember, Required]
        public int StatusID
        {
            get { return this.statusID; }
            set
            {
                // Same rule as in UserInvitation: Status is cleared only when the id really
                // changes.
                if (this.statusID != value)
                {
                    this.Status = null;
                    this.statusID = value;
                }
            }
        }

        [DataMember, Required]
        public DateTime CreationDate { get; set; }

        [DataMember]
        public Status Status { get; set; }

        [DataMember, Required]
        public UserInvitation UserInvitation { get; set; }
    }
}
