/*
 * Data-contract holder for one tracked action's elapsed time as a float and two sizes as decimals,
 * each zero until set.
 */
using System.Runtime.Serialization;

namespace QuabeTix.Backup.Schema
{
    [DataContract]
    public class TrackingActionMeasurements
    {
        public TrackingActionMeasurements()
        {

        }

        [DataMember]
        public float EllapsedTime { get; set; }

        [DataMember]
        public decimal FileSize { get; set; }

        [DataMember]
        public decimal CalculatedSize { get; set; }
    }
}
