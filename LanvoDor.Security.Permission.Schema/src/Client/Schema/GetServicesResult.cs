using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoDor.Security.Permission.Client.Schema
{
    /// <summary>
    /// Services is null until set; an empty result and a missing one differ.
    /// </summary>
    [DataContract]
    public class GetServicesResult
    {
        /// <summary>
        /// Obtiene o establece la lista de servicios resultantes
        /// </summary>
        /// <value>
        /// La lista de servicios resultantes
        /// </value>
        [DataMember]
        public List<ServiceResult> Services
        {
            get;
            set;
        }
    }
}
