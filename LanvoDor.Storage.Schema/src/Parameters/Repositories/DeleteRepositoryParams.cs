/*
 * Request to delete repositories by ID; the list is a public field with no initializer, so it is
 * null until set.
 */
using LanvoDor.Common.Base.Schema.Parameters.Base;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Repositories
{
    [DataContract]
    public class DeleteRepositoryParams : IdentityWorkParams
    {
        [DataMember]
        public List<Guid> repositoriesIdToDelete;
    }
}
