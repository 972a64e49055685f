/*
 * Query for the tags that belong to one identity.
 */
using LanvoDor.Common.Base.Schema.Parameters.Base;
using LanvoDor.Storage.Schema.Parameters.Base;
using System;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Tag
{
    [DataContract]
    public class GetTagByIdentityParams : BaseParamsStorage
    {
        public GetTagByIdentityParams()
        {
        }

        /// <summary>
        /// identityID is the identity searched for and goes to IdentityId; identityWorkID is the
        /// work identity and goes to the base together with the repository type.
        /// </summary>
        public GetTagByIdentityParams(Guid identityID
            , int repositoryTypeID
            , Guid identityWorkID
            ):base(repositoryTypeID, identityWorkID)
        {
            IdentityId = identityID;
        }

        /// <summary>
        /// El ID de la identidad
        /// </summary>
        [DataMember]
        public Guid IdentityId { get; set; }
    }
}
