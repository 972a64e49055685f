using LanvoDor.Common.Base.Schema.Parameters.Base;
using LanvoDor.Storage.Schema.Parameters.Base;
using System;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Tag
{
    /// <summary>
    /// Para obtener un tag por su id
    /// </summary>
    [DataContract]
    public class GetTagByIdParams : IdentityWorkParams
    {
        public GetTagByIdParams()
        {
        }

        /// <summary>
        /// Unlike the other tag lookups, this carries no repository type, only the identity work id
        /// via IdentityWorkParams.
        /// </summary>
        public GetTagByIdParams(Guid idTagGuid
            , Guid identityWorkID
            ) : base(identityWorkID)
        {
            TagID = idTagGuid;
        }

        /// <summary>
        /// Guid del tag a buscar
        /// </summary>
        [DataMember]
        public Guid TagID { get; set; }
    }
}
