/*
 * List of RepositoryObject entries; the constructor starts it empty, so a result with no
 * repositories holds an empty list.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Repositories
{
    [DataContract]
    public class RepositoryResult
    {
        public RepositoryResult()
        {
            this.listRepositories = new List<RepositoryObject>();
        }

        [DataMember]
        public List<RepositoryObject> listRepositories { get; set; }
    }
}
