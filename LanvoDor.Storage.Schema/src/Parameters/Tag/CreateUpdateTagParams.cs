/*
 * Batch of Tag objects to create or update, with the repository type and identity passed to
 * BaseParamsStorage.
 */
using LanvoDor.Common.Base.Schema.Parameters.Base;
using LanvoDor.Storage.Schema.Parameters.Base;
using LanvoDor.Storage.Schema.Tags;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Tag
{
    [DataContract]
    public class CreateUpdateTagParams : BaseParamsStorage
    {
        public CreateUpdateTagParams()
        {
            // The global:: path is needed because inside this namespace the simple name Tag
            // resolves to the Parameters.Tag namespace, not to the Tags.Tag type.
            Tags = new List<global::LanvoDor.Storage.Schema.Tags.Tag>();
        }

        public CreateUpdateTagParams(List<global::LanvoDor.Storage.Schema.Tags.Tag> tags
            , int repositoryTypeID
            , Guid identityID
            ) : base(repositoryTypeID, identityID)
        {
            Tags = new List<global::LanvoDor.Storage.Schema.Tags.Tag>();
            // Keeps the caller's list itself.
            Tags = tags;
        }


        /// <summary>
        /// Objetos para actualizar o guardar
        /// Enviar objetos Tag
        /// </summary>
        [DataMember]
        public List<global::LanvoDor.Storage.Schema.Tags.Tag> Tags { get; set; }
    }
}
