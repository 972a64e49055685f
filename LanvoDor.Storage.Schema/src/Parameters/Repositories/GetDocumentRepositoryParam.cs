/*
 * Request to look up one document within one repository, each named by GUID, under a work
 * identity.
 */
using LanvoDor.Common.Base.Schema.Parameters.Base;
using System;
using System.Runtime.Serialization;


namespace LanvoDor.Storage.Schema.Parameters.Repositories
{
    [DataContract]
    public class GetDocumentRepositoryParam: IdentityWorkParams
    {
        [DataMember]
        public Guid DocumentID { get; set; }

        [DataMember]
        public Guid RepositoryID { get; set; }
    }
}
