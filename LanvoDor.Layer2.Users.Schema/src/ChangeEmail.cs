namespace LanvoDor.Layer2.Users.Schema
{
    using LanvoDor.Common.Base.Schema;
    using System;
    using System.Runtime.Serialization;
    using System.ComponentModel.DataAnnotations;
    using System.Security.Cryptography;

    /// <summary>
    /// Correspondencia que representa una entrada en la tabla reponsable del cambio de correo de la suite o aplicación de un usuario
    /// dentro de Node.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ChangeEmail : BaseEntity
    {
        /// <summary>
        /// Constructor por omisión.
        /// </summary>
        private ChangeEmail()
        {
            // The identifier is assigned here, so each request built through either constructor
            // already has its own Guid before it is saved.
            this.ID = Guid.NewGuid();
            // The code comes from a cryptographic generator, not from System.Random, so it cannot
            // be predicted from earlier codes.
            this.VerifyCode = NewVerifyCode();
            this.StatusID = 1;
            this.Timestamp = DateTime.UtcNow;
            this.CreateDate = DateTime.UtcNow;
            // Three days from creation, in UTC; the public constructor then overwrites it with the
            // caller's date.
            this.ExpirationDate = DateTime.UtcNow.AddDays(3); // La vigencia por omision de las solicitudes siempre será de 3 días
        }

        /// <summary>
        /// Sixteen random bytes become 32 uppercase hexadecimal characters. BitConverter gives
        /// "AB-CD-..." so removing the dashes leaves only hex digits.
        /// </summary>
        private static string NewVerifyCode()
        {
            var bytes = new byte[16];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }
            return BitConverter.ToString(bytes).Replace("-", string.Empty).ToUpperInvariant();
        }

        /// <summary>
        /// Constructor por identificador de identidad, correo anterior, correo nuevo y fecha de expiración
        /// </summary>
        /// <param name="identityID">Identificador de la identidad</param>
        /// <param name="oldEmail">Correo electrónico a desvincular a la identidad</param>
        /// <param name="newEmail">Correo electrónico a vincular a la identidad</param>
        /// <param name="expirationDate">Fecha de expiración de la solicitud de cambio.</param>
        public ChangeEmail(Guid identityID, string oldEmail, string newEmail, DateTime expirationDate): this()
        {
            // These assignments run after the private constructor, so the code, status and dates
            // it set stay in place except ExpirationDate.
            this.IdentityID = identityID;
            this.NewEmail = newEmail;
            this.OldEmail = oldEmail;
            this.ExpirationDate = expirationDate;
        }

        /// <summary>
        /// Fecha de creación de la solicitud de cambio
        /// </summary>
        [DataMember, Required]
        public virtual DateTime CreateDate { get; set; }

        /// <summary>
        /// Fecha de confirmación de la solicitud de cambio.
        /// </summary>
        [DataMember]
        public virtual DateTime? ConfirmationDate { get; set; }

        /// <summary>
        /// Fecha de expiración de la solicitud de cambio.
        /// </summary>
        [DataMember, Required]
        public virtual DateTime ExpirationDate { get; set; }

        /// <summary>
        /// Identificador de identidad del que se intenta modificar el correo electrónico
        /// </summary>
        [DataMember, Required]
        public virtual Guid IdentityID { get; set; }

        /// <summary>
        /// Correo electrónico a desvincular de la identidad
        /// </summary>
        [DataMember, Required]
        public virtual string OldEmail { get; set; }

        /// <summary>
        /// Correo electrónico a vincular a la identidad
        /// </summary>
        [DataMember, Required]
        public virtual string NewEmail { get; set; }

        /// <summary>
        /// Código de verificación de cambio de correo
        /// </summary>
        [DataMember, Required]
        public virtual string VerifyCode { get; set; }

        /// <summary>
        /// Estatus de la solicitud de cambio
        /// </summary>
        [DataMember]
        public virtual Status Status { get; set; }

        /// <summary>
        /// Id de estatus de la solicitud de cambio, el valor por omisión es 1
        /// </summary>
        [DataMember, Required]
        public int StatusID { get; set; }
    }
}
