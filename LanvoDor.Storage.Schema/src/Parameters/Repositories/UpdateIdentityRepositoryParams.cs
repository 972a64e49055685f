/*
 * Carries an identity GUID and a repository GUID for an identity-repository update.
 */
using System;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Repositories
{
    [DataContract]
    public class UpdateIdentityRepositoryParams
    {
        [DataMember]
        public Guid IdentityID { get; set; }

        [DataMember]
        public Guid RepositoryID { get; set; }

    }
}
