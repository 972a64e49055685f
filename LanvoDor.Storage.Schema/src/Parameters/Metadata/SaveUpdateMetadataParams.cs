/*
 * Batch of MetadataParams to save or update in one request.
 */
using LanvoDor.Common.Base.Schema.Parameters.Base;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Metadata
{
  [DataContract]
  public class SaveUpdateMetadataParams
  {
    /// <summary>
    /// Starts empty so entries can be added without a null check.
    /// </summary>
    public SaveUpdateMetadataParams()
    {
      this.Metadatas = new List<MetadataParams>();
    }

    public SaveUpdateMetadataParams(List<MetadataParams> listMetadataParams)
    {
      this.Metadatas = new List<MetadataParams>();
      // Keeps the caller's list itself.
      this.Metadatas = listMetadataParams;
    }

    [DataMember]
    public List<MetadataParams> Metadatas { get; set; }
  }
}
