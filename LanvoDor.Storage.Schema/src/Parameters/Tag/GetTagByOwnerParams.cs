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
    public class GetTagByOwnerParams : BaseParamsStorage
    {
        public GetTagByOwnerParams()
        {
        }

        /// <summary>
        /// ownerId is the tag owner, while identityID goes to BaseParamsStorage; the two may hold
        /// different values.
        /// </summary>
        public GetTagByOwnerParams(Guid ownerId
            , int repositoryTypeID
            , Guid identityID
            ) : base(repositoryTypeID, identityID)
        {
            OwnerId = ownerId;
        }

        /// <summary>
        /// El ID del owner, en este caso la identidad
        /// </summary>
        [DataMember]
        public Guid OwnerId { get; set; }
    }
}
