/*
 * Pairs one metadata value, carried as a string, with the name of its metadata type;
 * SaveUpdateMetadataParams sends lists of these.
 */
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Metadata
{
    [DataContract]
    public class MetadataParams
    {
        public MetadataParams() { }
        public MetadataParams(string strMetadata, string strTypeMetadata)
        {
            this.Metadata = strMetadata;
            this.TypeMetadata = strTypeMetadata;
        }

        [DataMember]
        public string Metadata { get; set; }

        [DataMember]
        public string TypeMetadata { get; set; }
    }
}
