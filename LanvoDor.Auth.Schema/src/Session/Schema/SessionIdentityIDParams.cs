/*
 * Wraps one identity ID, marked Required, for session calls keyed by identity alone.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace LanvoDor.Session.Schema
{
    [DataContract]
    [Serializable]
    public class SessionIdentityIDParams
    {
        [DataMember]
        [Required]
        public Guid IdentityID { get; set; }

        public SessionIdentityIDParams() { }

        public SessionIdentityIDParams(Guid identityID) { IdentityID = identityID; }
    }
}
