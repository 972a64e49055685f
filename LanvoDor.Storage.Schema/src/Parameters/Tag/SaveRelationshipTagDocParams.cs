using LanvoDor.Common.Base.Schema.Parameters.Base;
using LanvoDor.Storage.Schema.Parameters.Base;
using System;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Tag
{
    /// <summary>
    /// Para salvar la relacion tag con doc
    /// </summary>
    [DataContract]
    public class SaveRelationshipTagDocParams : BaseParamsStorage
    {
        /// <summary>
        /// Starts with an empty RelationshipTagDocParams whose TagIds list is already created.
        /// </summary>
        public SaveRelationshipTagDocParams()
        {
            SaveParams = new RelationshipTagDocParams();
        }

        /// <summary>
        /// Keeps saveParams by reference, so null leaves SaveParams null; the base gets repository
        /// type and identity id.
        /// </summary>
        public SaveRelationshipTagDocParams(RelationshipTagDocParams saveParams, int repositoryTypeID, Guid identityID) : base(repositoryTypeID, identityID)
        {
            SaveParams = new RelationshipTagDocParams();
            SaveParams = saveParams;
        }

        /// <summary>
        /// Los parametros para la relacion a guardar
        /// </summary>
        [DataMember]
        public RelationshipTagDocParams SaveParams { get; set; }
    }
}
