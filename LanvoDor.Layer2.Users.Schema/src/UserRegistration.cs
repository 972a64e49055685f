using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using LanvoDor.Common.Base.Schema;

namespace LanvoDor.Layer2.Users.Schema
{
    [Serializable]
    [DataContract]
    public class UserRegistration : BaseEntity
    {
        private int confirmationStatus; 
        private DateTime? confirmationDate; 
        private DateTime expirationDate; 
        private string name; 
        private string lastName; 
        private string secondLastName; 
        private string userName; 
        private string password; 
        private string verifyCode; 
        private Status status; 
        private int statusID; 

        /// <summary>
        /// This leaves VerifyCode null and ExpirationDate at DateTime.MinValue, so those values
        /// must be set through the properties afterwards.
        /// </summary>
        public UserRegistration()
        {
        }

        /// <summary>
        /// Builds a pending registration. The email becomes UserName, a new ID and verification
        /// code are drawn on every call, and the expiry is set 72 hours ahead.
        /// </summary>
        public UserRegistration(
            string email,
            string password,
            string firstname,
            string lastname,
            string secondlastname = null)
        {
            ID = Guid.NewGuid();
            verifyCode = CreateVerifyCode();
            userName = email;
            this.password = password;
            name = firstname;
            lastName = lastname;
            secondLastName = secondlastname;
            StatusID = 1;
            // DateTime.Now is local time, so expiry checks must also use local time. A
            // registration created Monday at 10:00 expires Thursday at 10:00.
            ExpirationDate = DateTime.Now.AddHours(72);
        }

        /// <summary>
        /// Draws 16 random bytes and returns them as a 32-character lowercase hex string.
        /// </summary>
        private static string CreateVerifyCode()
        {
            var bytes = new byte[16];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }
            // BitConverter writes bytes 0A,FF as "0A-FF"; removing the dashes and lowering the
            // case yields "0aff".
            return BitConverter.ToString(bytes).Replace("-", "").ToLowerInvariant();
        }

        /// <summary>
		/// Gets/sets the value for the property <see cref="ConfirmationStatusID"/> value.
		/// </summary>
		[Required]
        [DataMember]        
		public virtual int ConfirmationStatusID
        {
            // The constructor leaves this at 0, and ConfirmationDate stays null until it is set.
            get { return confirmationStatus; }
            set { confirmationStatus = value; }
        }

        /// <summary>
		/// Gets/sets the value for the property <see cref="ConfirmationDate"/> value.
		/// </summary>
		[Required]
        [DataMember]        
		public virtual DateTime ? ConfirmationDate
        {
            get { return confirmationDate; }
            set { confirmationDate = value; }
        }

        /// <summary>
		/// Gets/sets the value for the property <see cref="ExpirationDate"/> value.
		/// </summary>
		[Required]
        [DataMember]        
		public virtual DateTime ExpirationDate
        {
            get { return expirationDate; }
            set { expirationDate = value; }
        }

        /// <summary>
		/// Gets/sets the value for the property <see cref="Name"/> value.
		/// </summary>
		[Required]
        [DataMember]        
		public virtual string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
		/// Gets/sets the value for the property <see cref="LastName"/> value.
		/// </summary>
		[Required]
        [DataMember]        
		public virtual string LastName
        {
            get { return lastName; }
            set { lastName = value; }
        }

        /// <summary>
		/// Gets/sets the value for the property <see cref="SecondLastName"/> value.
		/// </summary>
		[DataMember]        
		public virtual string SecondLastName
        {
            get { return secondLastName; }
            set { secondLastName = value; }
        }

        /// <summary>
		/// Gets/sets the value for the property <see cref="UserName"/> value.
		/// </summary>
		[Required]
        [DataMember]        
		public virtual string UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        /// <summary>
		/// Gets/sets the value for the property <see cref="Password"/> value.
		/// </summary>
		[Required]
        [DataMember]        
		public virtual string Password
        {
            get { return password; }
            set { password = value; }
        }

        /// <summary>
		/// Gets/sets the value for the property <see cref="VerifyCode"/> value.
		/// </summary>
		[Required]
        [DataMember]        
		public virtual string VerifyCode
        {
            get { return verifyCode; }
            set { verifyCode = value; }
        }

        /// <summary>
		/// Gets/sets the value for the property <see cref="Status"/> value.
		/// </summary>
		[DataMember]        
		public virtual Status Status
        {
            get { return status; }
            set { status = value; }
        }

        /// <summary>
		/// Gets/sets the value for the property <see cref="StatusID"/> value.
		/// </summary>
		[Required]
        [DataMember]        
		public int StatusID
        {
            get { return statusID; }
            set { statusID = value; }
        }

    }
}
