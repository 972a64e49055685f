/*
 * Request to delete metadata entries by their GUIDs within one metadata type.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Metadata
{
  [DataContract]
  public class DeleteMetadataParams
  {
    /// <summary>
    /// Starts with an empty list so IDs can be added right away.
    /// </summary>
    public DeleteMetadataParams()
    {
      this.MetadataIDs = new List<System.Guid>();
    }

    public DeleteMetadataParams(List<System.Guid> listMetadataIDs, string strTypeMetadata )
    {
      this.MetadataIDs = new List<System.Guid>();
      // The caller's list is kept, not copied.
      this.MetadataIDs = listMetadataIDs;
      this.TypeMetadata = strTypeMetadata;
    }

    [DataMember]
    public List<Guid> MetadataIDs { get; set; }


    [DataMember]
    public string TypeMetadata { get; set; }
  }
}
