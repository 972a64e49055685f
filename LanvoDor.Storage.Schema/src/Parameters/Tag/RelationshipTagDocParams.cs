/*
 * Links a list of tag IDs to one document; the remove and save tag-document requests wrap this
 * type.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Tag
{
    [DataContract]
    public class RelationshipTagDocParams
    {
        /// <summary>
        /// Starts with an empty tag list so IDs can be added directly.
        /// </summary>
        public RelationshipTagDocParams()
        {
            TagIds = new List<Guid>();

        }

        public RelationshipTagDocParams(List<Guid> tagIds
            , Guid documentId)
        {
            TagIds = new List<Guid>();

            // Keeps the caller's list itself.
            TagIds = tagIds;
            DocumentId = documentId;
        }

        /// <summary>
        /// Lista de Tags ids, puede ser 1 o varios
        /// </summary>
        [DataMember]
        public List<Guid> TagIds { get; set; }

        /// <summary>
        /// Id del documento
        /// </summary>
        [DataMember]
        public Guid DocumentId { get; set; }
    }
}
