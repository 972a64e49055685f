/*
 * Batch of attribute updates for tags under a work identity; UpdateTagAttributes adds nothing to
 * UpdateCatalogParams and carries no [DataContract] attribute.
 */
using LanvoDor.Common.Base.Schema.Parameters.Base;
using LanvoDor.Storage.Schema.Tags;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Tag
{
    [DataContract]
    public class UpdateTagParams : IdentityWorkParams
    {
        /// <summary>
        /// Lista para agregar los valores a actualizar
        /// </summary>
        [DataMember]
        public List<UpdateTagAttributes> updateAttributes { get; set; }

    }

    public class UpdateTagAttributes : UpdateCatalogParams
    {
    }
}
