/*
 * Request to remove tag-document links; it wraps one RelationshipTagDocParams and passes the
 * repository type and identity to BaseParamsStorage.
 */
using LanvoDor.Common.Base.Schema.Parameters.Base;
using LanvoDor.Storage.Schema.Parameters.Base;
using System;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Tag
{
    /// <summary>
    /// Para eliminar las relaciones tag con doc
    /// </summary>
    [DataContract]
    public class RemoveRelationshipTagDocParams : BaseParamsStorage
    {
        /// <summary>
        /// Starts with an empty RelationshipTagDocParams whose own tag list is also empty, so
        /// callers can fill TagIds and DocumentId directly.
        /// </summary>
        public RemoveRelationshipTagDocParams()
        {
            RelationshipTagDocParams = new RelationshipTagDocParams();
        }

        public RemoveRelationshipTagDocParams(RelationshipTagDocParams relationshipTagDocParams, int repositoryTypeID, Guid identityID) : base(repositoryTypeID, identityID)
        {
            RelationshipTagDocParams = new RelationshipTagDocParams();
            // Keeps the caller's instance, so changes made to it later show here too.
            RelationshipTagDocParams = relationshipTagDocParams;
        }

        /// <summary>
        /// Los parametros para la relacion a eliminar
        /// </summary>
        [DataMember]
        public RelationshipTagDocParams RelationshipTagDocParams { get; set; }
    }
}
