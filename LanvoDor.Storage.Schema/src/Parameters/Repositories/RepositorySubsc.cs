/*
 * Pairs a subscription with a status, as listed inside RepositoryObject.
 */
using LanvoDor.Storage.Schema.Subscriptions;
using LanvoDor.Common.Base.Schema;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Repositories
{
    [DataContract]
    public class RepositorySubsc
    {
        [DataMember]
        public Status Status { get; set; }

        [DataMember]
        public Subscription Subscription { get; set; }
    }
}
