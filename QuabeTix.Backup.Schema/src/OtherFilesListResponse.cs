/*
 * Models one page of a file listing. Items holds entries with a path, date text and float size,
 * Count holds a number, and LastEvaluatedKey holds an ID pair.
 */
using System.Collections.Generic;

namespace QuabeTix.Backup.Schema
{
    public class OtherFilesListResponseKey
    {
        public string ID { get; set; }
        public string IdentityID { get; set; }
    }
    public class OtherFilesListResponseData
    {
        public string filePath { get; set; }
        public string datefile { get; set; }
        public float size      { get; set; }
    }
    public class OtherFilesListResponse
    {
        private List<OtherFilesListResponseData> _otherFilesListResponseData;

        /// <summary>
        /// Items starts as an empty list, so reading it on a new instance never yields null. The
        /// setter accepts any list, including null, and replaces it.
        /// </summary>
        public OtherFilesListResponse()
        {
            _otherFilesListResponseData = new List<OtherFilesListResponseData>();
        }

        public int Count { get; set; }
        public OtherFilesListResponseKey LastEvaluatedKey { get; set; }

        public List<OtherFilesListResponseData> Items
        {
            get { return _otherFilesListResponseData; }
            set { _otherFilesListResponseData = value; }
        }
    }
}
