using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace LanvoDor.Security.ACS.Client.Schema.Entities
{
    /// <summary>
    /// Parámetros para login de servicio
    /// </summary>
    [DataContract]
    public class LoginServiceParams
    {
        /// <summary>
        /// Obtiene o establece las credenciales de servicio
        /// </summary>
        [DataMember, Required]
        public ServiceCredential ServiceCredential { get; set; }
    }
}
