/*
 * Batch of subscription changes: each UpdateSubscriptionRepository names a repository and its old
 * and new subscription IDs. All members are public fields, null or default until set.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Repositories
{
    [DataContract]
    public class UpdateSubscriptionRepositoryParams
    {
        [DataMember]
        public List<UpdateSubscriptionRepository> listUpdateSubsRepository;
    }

    [DataContract]
    public class UpdateSubscriptionRepository
    {
        [DataMember]
        public Guid repositoryID;

        [DataMember]
        public Guid oldSubscription;

        [DataMember]
        public Guid newSubscription;
    }
}
