/*
 * Log entry with a type, a message, an optional method name, a timestamp and a TrackingDetail
 * holding the full exception text.
 */
using System;
using System.Runtime.Serialization;

namespace QuabeTix.Backup.Schema
{
    [DataContract]
    public class Tracking : BaseEntity
    {
        /// <summary>
        /// Unlike the other constructors, this one leaves ID and Timestamp at their defaults and
        /// only creates TrackingDetail.
        /// </summary>
        public Tracking()
        {
            this.TrackingDetail = new TrackingDetail();
        }

        public Tracking(TrackingType trackingType, string message) : this(trackingType, message, null)
        {
        }

        /// <summary>
        /// TrackingDetail is created before FullException is written to it. No constructor sets
        /// MethodName.
        /// </summary>
        public Tracking(TrackingType trackingType, string message, string fullexception)
        {
            this.TrackingDetail = new TrackingDetail();
            this.ID = Guid.NewGuid();
            this.Timestamp = DateTime.Now;
            this.Message = message;
            this.TrackingDetail.FullException = fullexception;

            this.TrackingType = trackingType;
        }      

        // TrackingType
        [DataMember]
        public TrackingType TrackingType { get; set; }

        // MethodName
        [DataMember]
        public string MethodName { get; set; }

        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public TrackingDetail TrackingDetail { get; set; }

        [DataMember]
        public DateTime Timestamp { get; set; }

    }
}
