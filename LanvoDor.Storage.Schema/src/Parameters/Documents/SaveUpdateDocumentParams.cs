/*
 * Describes a document save or update. SaveUpdateDocumentParams carries the file string, base
 * metadata, optional application metadata and tag IDs; SaveFilesParams adds a container and file
 * name; SaveUpdateDocumentResult carries back tag IDs and a location string.
 */
using LanvoDor.Storage.Schema.Metadata;
using LanvoDor.Storage.Schema.Parameters.Base;
using LanvoDor.Storage.Schema.Parameters.Metadata;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Documents
{
    [DataContract]
    public class SaveFilesParams : SaveUpdateDocumentParams
    {
        public SaveFilesParams() : base()
        {
        }

        /// <summary>
        /// nameFile defaults to an empty string, so NameFile is not null when the argument is
        /// omitted; the other four arguments go to the base constructor.
        /// </summary>
        public SaveFilesParams(string container, string strFile, BaseMetadata objBaseMetadata, int intRepositoryType, Guid guidIdentityWork, string nameFile = "") : base(strFile, objBaseMetadata, intRepositoryType, guidIdentityWork)
        {
            Container = container;
            NameFile = nameFile;
        }
        
        [DataMember]
        public string Container { get; set; }
        [DataMember]
        public string NameFile { get; set; }
    }
    [DataContract]
    public class SaveUpdateDocumentParams : BaseParamsStorage
    {
        public SaveUpdateDocumentParams() : base()
        {
            BaseMetadataParams = new BaseMetadata();
            TagIDs = new List<Guid>();
        }

        /// <summary>
        /// Neither constructor sets MetadatasApplication, so it stays null until assigned.
        /// </summary>
        public SaveUpdateDocumentParams(string strFile, BaseMetadata objBaseMetadata, int intRepositoryType, Guid guidIdentityWork) : base()
        {
            BaseMetadataParams = new BaseMetadata();
            File = strFile;
            BaseMetadataParams = objBaseMetadata;
            RepositoryTypeID = intRepositoryType;
            IdentityWorkID = guidIdentityWork;
            // TagIDs always starts empty here because the constructor takes no tags; callers add
            // them afterwards.
            TagIDs = new List<Guid>();
        }

        [DataMember]
        public string File { get; set; }

        [DataMember]
        public SaveUpdateMetadataParams MetadatasApplication { get; set; }

        [DataMember]
        public BaseMetadata BaseMetadataParams { get; set; }

        [DataMember]
        public List<System.Guid> TagIDs { get; set; }
    }

    [DataContract]
    public class SaveUpdateDocumentResult
    {
        /// <summary>
        /// UrlLocation starts as an empty string rather than null, and TagIDs as an empty list.
        /// </summary>
        public SaveUpdateDocumentResult()
        {
            TagIDs = new List<Guid>();
            UrlLocation = "";
        }

        [DataMember]
        public List<System.Guid> TagIDs { get; set; }

        [DataMember]
        public string UrlLocation { get; set; }
    }
}
