using LanvoDor.Common.Base.Schema.Parameters.Base;
using LanvoDor.Storage.Schema.Parameters.Base;
using System;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Tag
{
    /// <summary>
    /// Para obtener un tag
    /// </summary>
    [DataContract]
    public class GetRelationshipTagDocParams : BaseParamsStorage
    {
        public GetRelationshipTagDocParams()
        {
        }

        /// <summary>
        /// Pairs one tag with one document; repository type and identity work id go to
        /// BaseParamsStorage. The parameterless constructor leaves both ids as Guid.Empty.
        /// </summary>
        public GetRelationshipTagDocParams(Guid tagId
            , Guid documentId
            , int repositoryTypeID
            , Guid identityWorkID
            ):base(repositoryTypeID, identityWorkID)
        {
            TagId = tagId;
            DocumentId = documentId;
        }

        /// <summary>
        /// El guid del tag
        /// </summary>
        [DataMember]
        public Guid TagId { get; set; }

        /// <summary>
        /// El guid del documento
        /// </summary>
        [DataMember]
        public Guid DocumentId { get; set; }
    }
}
