/*
 * Defines login credentials as name and password pairs, with an empty subclass for users and
 * another for services. It also maps an enum of login kinds to those subclass types, so a caller
 * can pick the concrete credential class from the enum value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using LanvoDor.Security.Token.Schema;

namespace LanvoDor.Security.ACS.Client.Schema.Entities
{
    /// <summary>
    /// Credenciales
    /// </summary>
    [DataContract, Serializable]
    public abstract class Credential
    {
        /// <summary>
        /// Obtiene o establece el nombre de usuario
        /// </summary>
        [DataMember, Required]
        public string Name { get; set; }

        /// <summary>
        /// Obtiene o establece la contraseña
        /// </summary>
        [DataMember, Required]
        public string Password { get; set; }

        /// <summary>
        /// Stores both arguments as given, including null.
        /// </summary>
        public Credential(String userName, String Password) {
            this.Name = userName;
            this.Password = Password;
        }

        public Credential() { }
    }

    [DataContract, Serializable]
    public class ServiceCredential : Credential { }

    [DataContract, Serializable]
    public class UserCredential : Credential { }

    public class LoginType
    {
        public enum LoginTypeEnum
        {
            UserCredential,
            ServiceCredential
        }

        /// <summary>
        /// One static instance is shared by all callers. Its indexer throws KeyNotFoundException
        /// for a login kind that has no entry.
        /// </summary>
        public static Dictionary<LoginTypeEnum, Type> dictionaryLoginType = new Dictionary<LoginTypeEnum, Type>
        {
            { LoginTypeEnum.UserCredential, typeof(UserCredential) },
            {LoginTypeEnum.ServiceCredential, typeof(ServiceCredential) }
        };
    }
}
