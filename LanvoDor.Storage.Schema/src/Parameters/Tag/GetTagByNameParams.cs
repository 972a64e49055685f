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
    public class GetTagByNameParams : BaseParamsStorage
    {
        public GetTagByNameParams()
        {
        }

        /// <summary>
        /// Matches the exact name by default; set IsPartialName afterwards for a contains search,
        /// since no constructor sets it.
        /// </summary>
        public GetTagByNameParams(string nameTag
            , int repositoryTypeID
            , Guid identityID
            ) : base(repositoryTypeID, identityID)
        {
            NameTag = nameTag;
        }

        /// <summary>
        /// El nombre del tag a buscar
        /// </summary>
        [DataMember]
        public string NameTag { get; set; }

        /// <summary>
        /// ES para indicarlo que en vez de BUSCAR con el Equals, se hara con el CONTAINS
        /// </summary>
        [DataMember]
        public bool IsPartialName = false;
    }
}
