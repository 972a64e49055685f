using System;
using System.Runtime.Serialization;


/// <summary>
/// Schema para el resultado de la obtención de la sesión
/// </summary>
namespace LanvoDor.Session.Schema
{
    /// <summary>
    /// Schema para el resultado de la obtención de la sesión
    /// </summary>
    [DataContract, Serializable]
    public class GetSessionResult
    {
        /// <summary>
        /// Obtiene o establece la sesión
        /// </summary>
        [DataMember]
        public Session Session { get; set; }
    }
}
