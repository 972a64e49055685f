/*
 * Names by GUID the subscription that is to become the default.
 */
using System;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Subscriptions
{
    [DataContract]
    public class SetDefaultSubsParams
    {
        /// <summary>
        /// El nueva subscripcion
        /// </summary>
        [DataMember]
        public Guid IdNewDefault { get; set; }
    }
}
