/*
 * Carries a file's extension and Guid as a data contract; the default constructor leaves the
 * extension null and the ID as Guid.Empty.
 */
using System;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Documents
{
    [DataContract]
    public class BaseDocumentsParams
    {
        public BaseDocumentsParams()
        {
        }

        public BaseDocumentsParams(string strExtFile, Guid guidFileID)
        {
            ExtensionFile = strExtFile;
            FileID = guidFileID;
        }

        [DataMember]
        public string ExtensionFile { get; set; }

        [DataMember]
        public Guid FileID { get; set; }

    }
}
