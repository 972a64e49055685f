/*
 * Asks for the default subscription of one provider type, by its ID.
 */
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Subscriptions
{
    [DataContract]
    public class GetDefaultSubsParams 
    {
        [DataMember]
        public int ProviderTypeID { get; set; }
    }
}
