/*
 * Holds a document query result: an outer wrapper around ResultDocuments, which pairs a file
 * string with its metadata string.
 */
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Documents
{
    [DataContract]
    public class ObjectQueryResultDocuments
    {
        public ObjectQueryResultDocuments()
        {
            ResultDocuments = new ResultDocuments();
        }

        public ObjectQueryResultDocuments(ResultDocuments objResultDocuments)
        {
            ResultDocuments = new ResultDocuments();
            // The caller's instance replaces the empty one just created, so passing null yields a
            // null ResultDocuments.
            ResultDocuments = objResultDocuments;
        }

        [DataMember]
        public ResultDocuments ResultDocuments { get; set; }

    }

    [DataContract]
    public class ResultDocuments
    {
        public ResultDocuments()
        {
        }

        /// <summary>
        /// Both values are stored as plain strings without checks.
        /// </summary>
        public ResultDocuments(string strFile, string strMetadata)
        {
            File = strFile;
            Metadata = strMetadata;
        }

        [DataMember]
        public string File { get; set; }

        [DataMember]
        public string Metadata { get; set; }
    }

}
