using System;
using System.Runtime.Serialization;

namespace LanvoDor.Layer2.Users.Schema.Params
{
    /// <summary>
    /// Parámetros necesarios para ejecutar el registro de una cuenta temporal
    /// </summary>
    [Serializable]
    [DataContract]
    public class SaveRegisterParams
    {
        /// <summary>
        /// Cuenta a registrar
        /// </summary>
        [DataMember]
        public string UserName { get; set; }

        /// <summary>
        /// Credenciales a registrar
        /// </summary>
        [DataMember]
        public string Password { get; set; }

        /// <summary>
        /// Apellido paterno
        /// </summary>
        [DataMember]
        public string LastName { get; set; }

        /// <summary>
        /// Apellido materno
        /// </summary>
        [DataMember]
        public string SecondLastName { get; set; }
    }
}
