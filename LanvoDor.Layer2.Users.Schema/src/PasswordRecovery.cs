namespace LanvoDor.Layer2.Users.Schema
{
    using LanvoDor.Common.Base.Schema;
    using System;
    using System.Runtime.Serialization;
    using System.ComponentModel.DataAnnotations;
    using System.Security.Cryptography;

    /// <summary>
    /// Correspondencia que representa una entrada en la tabla responsable de la recuperación de contraseña de la suite o aplicación de un usuario
    /// dentro de Node.
    /// </summary>
    [Serializable]
    [DataContract]
    public class PasswordRecovery : BaseEntity
    {
        /// <summary>
        /// Constructor por omisión.
        /// </summary>
        public PasswordRecovery()
        {
            // Unlike ChangeEmail, this constructor is public, so a request may also be built
            // without a user name.
            this.ID = Guid.NewGuid();
            // Cryptographic random code of 32 uppercase hex characters.
            this.VerifyCode = NewVerifyCode();
            this.StatusID = 1;
            // Local time is used here, while ChangeEmail uses UTC; expiry checks must use the same
            // kind of clock.
            this.Timestamp = DateTime.Now;
            this.CreateDate = DateTime.Now;
            // Three days of validity by default; the second constructor replaces it.
            this.ExpirationDate = DateTime.Now.AddDays(3); // La vigencia por omisión de las solicitudes siempre será de 3 días
        }

        /// <summary>
        /// Sixteen random bytes as hex without dashes, 32 uppercase characters.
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
        /// Constructor por email y fecha de expiración indicada
        /// </summary>
        /// <param name="email">Correo afectado</param>
        /// <param name="expirationDate">Fecha de expiración de la solicitud de registro.</param>
        public PasswordRecovery(string email, DateTime expirationDate)
            : this()
        {
            // The e-mail is kept in UserName.
            this.UserName = email;
            this.ExpirationDate = expirationDate;
        }

        /// <summary>
        /// Fecha de Registro de la solicitud de recuperación.
        /// </summary>
        [DataMember, Required]
        public virtual DateTime CreateDate { get; set; }

        /// <summary>
        /// Fecha de confirmación de la solicitud de recuperación.
        /// </summary>
        [DataMember]
        public virtual DateTime? ConfirmationDate { get; set; }

        /// <summary>
        /// Fecha de expiración de la solicitud de recuperación.
        /// </summary>
        [DataMember, Required]
        public virtual DateTime ExpirationDate { get; set; }

        /// <summary>
        /// Email de quien recuperará
        /// </summary>
        [DataMember, Required]
        public virtual string UserName { get; set; }

        /// <summary>
        /// Código de verificación de recuperación
        /// </summary>
        [DataMember, Required]
        public virtual string VerifyCode { get; set; }

        /// <summary>
        /// Estatus de la solicitud de recuperación
        /// </summary>
        [DataMember]
        public virtual Status Status { get; set; }

        /// <summary>
        /// Id de estatus de la solicitud de recuperación, el valor por omisión es 1
        /// </summary>
        [DataMember, Required]
        public int StatusID { get; set; }
    }
}
