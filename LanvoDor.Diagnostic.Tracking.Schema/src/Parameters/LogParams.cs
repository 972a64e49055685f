namespace LanvoDor.Diagnostic.Tracking.Schema.Parameters
{
    #region Namespace
    using System.Runtime.Serialization;    
    #endregion

    /// <summary>
    /// Clase para obtener los log o log error que se encuentran en la base de
    /// datos.
    /// </summary>
    [DataContract]
    public class GetLogEntriesParams
    {
        [DataMember]
        public string strFilter
        {
            get;
            set;
        }

        [DataMember]
        public string AplicationName
        {
            get;
            set;
        }

        [DataMember]
        public bool IsPlatform
        {
            get;
            set;
        }

        public GetLogEntriesParams()
        {
            // Intentionally blank.
        }
    }

    [DataContract]
    public class GetTotalRecord
    {
        public GetTotalRecord()
        {
            // Intentionally blank.
        }

        /// <summary>
        /// A parameterless constructor is kept alongside this one for serializers and callers that
        /// need it.
        /// </summary>
        public GetTotalRecord(int totalResult)
        {
            TotalResult = totalResult;
        }

        [DataMember]
        public int TotalResult
        {
            get;
            set;
        }
    }


}
