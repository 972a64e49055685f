/*
 * One repository bundled with its subscriptions, each subscription paired with a status through
 * RepositorySubsc.
 */
using LanvoDor.Common.Base.Schema;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Repositories
{
    [DataContract]
    public class RepositoryObject
    {
        [DataMember]
        public Storage.Schema.Repositories.Repository repository { get; set; }

        [DataMember]
        public List<RepositorySubsc> repositorySubscription { get; set; }
    }
}
