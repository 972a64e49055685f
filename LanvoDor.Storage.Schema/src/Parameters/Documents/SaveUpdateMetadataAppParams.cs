/*
 * Bundles one file descriptor with a SaveUpdateMetadataParams payload and the repository type and
 * work identity; it is the save/update counterpart of DeleteMetadataAppParams.
 */
using LanvoDor.Common.Base.Schema.Parameters.Base;
using LanvoDor.Storage.Schema.Parameters.Base;
using LanvoDor.Storage.Schema.Parameters.Metadata;
using System;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Documents
{
    [DataContract]
    public class SaveUpdateMetadataAppParams : BaseParamsStorage
    {
        public SaveUpdateMetadataAppParams() : base()
        {
            BaseDocParams = new BaseDocumentsParams();
            Metadata = new SaveUpdateMetadataParams();
        }

        public SaveUpdateMetadataAppParams(BaseDocumentsParams objBaseParams, SaveUpdateMetadataParams objMetadata, int intRepositoryType, Guid guidIdentityWork) : base()
        {
            BaseDocParams = new BaseDocumentsParams();
            Metadata = new SaveUpdateMetadataParams();
            // The caller's objects overwrite the empty defaults created just above, so null
            // arguments reach the properties unchanged; the repository type and work identity go
            // on inherited members after the parameterless base constructor.
            BaseDocParams = objBaseParams;
            IdentityWorkID = guidIdentityWork;
            RepositoryTypeID = intRepositoryType;
            Metadata = objMetadata;
        }


        [DataMember]
        public BaseDocumentsParams BaseDocParams { get; set; }

        [DataMember]
        public SaveUpdateMetadataParams Metadata { get; set; }
        
    }
}
