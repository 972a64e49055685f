/*
 * Carries a user's credential and, optionally, client details into a user login. Only
 * UserCredential is marked Required.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using LanvoDor.Session.Schema;

namespace LanvoDor.Security.ACS.Client.Schema.Entities
{
    /// <summary>
    /// Parámetros para login de usuario
    /// </summary>
    [DataContract, Serializable]
    public class LoginUserParams
    {
        public LoginUserParams() { }

        /// <summary>
        /// Sets only UserCredential; ClientInformation stays null until it is assigned.
        /// </summary>
        public LoginUserParams(UserCredential userCredential)
        {
            this.UserCredential = userCredential;
        }

        /// <summary>
        /// Obtiene las credenciales de usuario
        /// </summary>
        [DataMember, Required]
        public UserCredential UserCredential { get; set; }

        /// <summary>
        /// Not marked Required, so a login can arrive without client details.
        /// </summary>
        [DataMember]
        public ClientInformation ClientInformation { get; set; }
    }
}
