/*
 * Request to delete tags by GUID, with the repository type and identity forwarded to
 * BaseParamsStorage.
 */
using LanvoDor.Storage.Schema.Parameters.Base;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Tag
{
    /// <summary>
    /// Para el DELETE
    /// </summary>
    [DataContract]
    public class DeleteTagParams : BaseParamsStorage
    {
        /// <summary>
        /// Starts empty so IDs can be added without a null check.
        /// </summary>
        public DeleteTagParams()
        {
            TagsToDelete = new List<Guid>();
        }

        public DeleteTagParams(List<Guid> deleteTags
            , int repositoryTypeID
            , Guid identityID
            ) : base(repositoryTypeID, identityID)
        {
            TagsToDelete = new List<Guid>();
            // Stores the caller's list as is, so a null argument leaves TagsToDelete null.
            TagsToDelete = deleteTags;
        }

        /// <summary>
        /// Ids de los tags a eliminar
        /// </summary>
        [DataMember]
        public List<Guid> TagsToDelete { get; set; }
    }
}
