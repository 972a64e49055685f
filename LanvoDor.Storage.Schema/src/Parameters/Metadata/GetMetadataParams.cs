/*
 * Query for metadata of one type, filtered by a lambda expression held as text and scoped to a
 * work identity.
 */
using LanvoDor.Common.Base.Schema.Parameters.Base;
using System;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Metadata
{
  [DataContract]
  public class GetMetadataParams : IdentityWorkParams
  {
    public GetMetadataParams() : base() { }

        public GetMetadataParams(string strExpLambda , string strTypeMetadata, Guid guidIdentityWork ): base()
    {
            this.ExpLambda = strExpLambda;
            this.TypeMetadata = strTypeMetadata;
            this.IdentityWorkID = guidIdentityWork;
        }

        [DataMember]
        public String ExpLambda { get; set; }

        [DataMember]
        public String TypeMetadata { get; set; }

        /// <summary>
        /// A public field rather than a property, null unless a caller fills it.
        /// </summary>
        [DataMember]
        public String[] Includes = null;
    }
}
