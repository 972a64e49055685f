/*
 * Names the session and identity a session lookup is for. Both Guids are marked Required.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace LanvoDor.Session.Schema
{
    [DataContract]
    [Serializable]
    public class GetSessionParams
    {
        [DataMember]
        [Required]
        public Guid SessionID { get; set; }

        [DataMember]
        [Required]
        public Guid IdentityID { get; set; }

        public GetSessionParams() { }

        /// <summary>
        /// Takes the identity first and the session second, the reverse of the property order.
        /// </summary>
        public GetSessionParams(Guid identityID, Guid sessionID)
        {
            IdentityID = identityID; SessionID = sessionID;
        }
    }
}
