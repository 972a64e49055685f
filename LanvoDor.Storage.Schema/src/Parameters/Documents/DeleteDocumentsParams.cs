/*
 * Wraps a list of file descriptors (extension plus ID) to delete, along with the repository type
 * and work identity handed to the BaseParamsStorage constructor.
 */
using LanvoDor.Storage.Schema.Parameters.Base;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Documents
{
    [DataContract]
    public class DeleteDocumentsParams : BaseParamsStorage
    {
        public DeleteDocumentsParams() : base()
        {
            DeleteDocuments = new List<BaseDocumentsParams>();
        }

        public DeleteDocumentsParams(List<BaseDocumentsParams> listBaseParams, int intRepositoryType,
            Guid guidIdentityWork) : base(intRepositoryType, guidIdentityWork)
        {
            DeleteDocuments = new List<BaseDocumentsParams>();
            // The property ends up referencing the caller's list itself rather than a copy, so a
            // null argument leaves it null.
            DeleteDocuments = listBaseParams;
        }

        [DataMember]
        public List<BaseDocumentsParams> DeleteDocuments { get; set; }
    }
}
