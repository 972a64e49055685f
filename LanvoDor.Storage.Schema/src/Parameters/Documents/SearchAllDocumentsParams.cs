/*
 * Defines document search requests. SearchAllDocumentsParams selects by metadata type string, and
 * its two subclasses add a single document ID or a document type string, each passing its first
 * three arguments to the parent constructor.
 */
using LanvoDor.Storage.Schema.Parameters.Base;
using System;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Documents
{
    /// <summary>
    /// Class to get documents by type of metadata
    /// </summary>
    [DataContract]
    public class SearchAllDocumentsParams : BaseParamsStorage
    {
        public SearchAllDocumentsParams() : base()
        {
        }

        public SearchAllDocumentsParams(string strTypeMetadata, int intRepositoryType,
            Guid guidIdentityWork) : base()
        {
            // The work identity and repository type land on inherited properties, as in the other
            // document requests.
            IdentityWorkID = guidIdentityWork;
            RepositoryTypeID = intRepositoryType;
            TypeMetadata = strTypeMetadata;
        }

        [DataMember]
        public string TypeMetadata { get; set; }

        /// <summary>
        /// No constructor sets Includes, so it stays null unless the caller assigns it.
        /// </summary>
        [DataMember]
        public string[] Includes { get; set; }
    }

    [DataContract]
    public class SearchDocumentByIDParams : SearchAllDocumentsParams
    {
        public SearchDocumentByIDParams() : base()
        {
        }

        public SearchDocumentByIDParams(string strTypeMetadata, int intRepositoryType, Guid guidIdentityWork, Guid guidDocumentID) : base(strTypeMetadata, intRepositoryType, guidIdentityWork)
        {
            // A default-built instance keeps DocumentID at Guid.Empty.
            DocumentID = guidDocumentID;
        }

        [DataMember]
        public Guid DocumentID { get; set; }
    }

    [DataContract]
    public class SearchDocumentsByType : SearchAllDocumentsParams
    {
        public SearchDocumentsByType() : base()
        {
        }

        public SearchDocumentsByType(string strTypeMetadata, int intRepositoryType, Guid guidIdentityWork, string strTypeDocument) : base(strTypeMetadata, intRepositoryType, guidIdentityWork)
        {
            // TypeDocument is one extra string on top of the parent's members; the default
            // constructor leaves it null.
            TypeDocument = strTypeDocument;
        }

        [DataMember]
        public string TypeDocument { get; set; }
    }
}
