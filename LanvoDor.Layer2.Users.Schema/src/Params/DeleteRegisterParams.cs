using System;
using System.Runtime.Serialization;

namespace LanvoDor.Layer2.Users.Schema.Params
{
    /// <summary>
    /// Parametros necesarios para eliminar una cuenta temporal
    /// </summary>
    [Serializable]
    [DataContract]
    public class DeleteRegisterParams
    {
        /// <summary>
        /// Cuenta temporal a eliminar
        /// </summary>
        [DataMember]
        public string UserName { get; set; }

        /// <summary>
        /// Llave de verificación de la cuenta a eliminar
        /// </summary>
        [DataMember]
        public string verifyCode { get; set; }
    }
}
