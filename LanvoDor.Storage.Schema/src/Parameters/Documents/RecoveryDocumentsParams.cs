/*
 * Request to recover one document, naming its file descriptor, the metadata type string, and the
 * repository type and work identity kept on BaseParamsStorage.
 */
using LanvoDor.Storage.Schema.Parameters.Base;
using System;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Documents
{
    [DataContract]
    public class RecoveryDocumentsParams : BaseParamsStorage
    {
        public RecoveryDocumentsParams() : base()
        {
            BaseDocParams = new BaseDocumentsParams();
        }

        public RecoveryDocumentsParams(BaseDocumentsParams objBaseParams, string strTypeMetadata, int intRepositoryType,
            Guid guidIdentityWork) : base()
        {
            BaseDocParams = new BaseDocumentsParams();
            // The caller's descriptor replaces the empty one from the previous line, so a null
            // argument leaves BaseDocParams null.
            BaseDocParams = objBaseParams;
            TypeMetadata = strTypeMetadata;
            RepositoryTypeID = intRepositoryType;
            IdentityWorkID = guidIdentityWork;
        }

        [DataMember]
        public BaseDocumentsParams BaseDocParams { get; set; }

        [DataMember]
        public string TypeMetadata { get; set; }
    }
}
