/*
 * Pairs one file descriptor with a DeleteMetadataParams request, plus the repository type and work
 * identity, to form a single metadata-deletion message.
 */
using LanvoDor.Common.Base.Schema.Parameters.Base;
using LanvoDor.Storage.Schema.Parameters.Base;
using LanvoDor.Storage.Schema.Parameters.Metadata;
using System;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Documents
{
    [DataContract]
    public class DeleteMetadataAppParams : BaseParamsStorage
    {
        public DeleteMetadataAppParams() : base()
        {
            // A default-built instance starts with empty, non-null members.
            BaseDocParams = new BaseDocumentsParams();
            DeleteMetadata = new DeleteMetadataParams();
        }

        public DeleteMetadataAppParams(BaseDocumentsParams objBaseParams, DeleteMetadataParams objDeleteMetadata, int intRepositoryType, Guid guidIdentityWork) : base()
        {
            BaseDocParams = new BaseDocumentsParams();
            DeleteMetadata = new DeleteMetadataParams();
            // These assignments replace the fresh objects made above, so the members hold the
            // caller's own instances, null included.
            BaseDocParams = objBaseParams;
            DeleteMetadata = objDeleteMetadata;
            // Unlike DeleteDocumentsParams, the repository type and work identity are set on
            // inherited properties after calling the parameterless base constructor.
            RepositoryTypeID = intRepositoryType;
            IdentityWorkID = guidIdentityWork;
        }

        [DataMember]
        public BaseDocumentsParams BaseDocParams { get; set; }

        [DataMember]
        public DeleteMetadataParams DeleteMetadata { get; set; }
    }
}
