/*
 * Tag entity that adds an owner Guid and a repository Guid to what CatalogEntity holds. It
 * serializes with XmlSerializer and DataContractSerializer in the tag domain-model namespace.
 * TagDocument links tags to documents by TagID.
 */
namespace LanvoDor.Storage.Schema.Tags
{
    using LanvoDor.Common.Base.Schema;
    using System;
    using System.Xml.Serialization;
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;
    using System.ComponentModel;


    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schemas.lanvodor.com/storage/tagdomainmodel_002.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://schemas.lanvodor.com/storage/tagdomainmodel_002.xsd", IsNullable = false)]
    [DataContract(Namespace = "http://schemas.lanvodor.com/storage/tagdomainmodel_002.xsd")]
    public class Tag : CatalogEntity
    {

        private Guid ownerIDField;

        private Guid repositoryIDField;
        
        /// <summary>
        /// Required never fails for a Guid, so an unset owner of Guid.Empty still validates.
        /// </summary>
        [Required]
        [DataMember]
        public virtual Guid OwnerID
        {
            get
            {
                return this.ownerIDField;
            }
            set
            {
                this.ownerIDField = value;
            }
        }

        /// <summary>
        /// RepositoryID is only a Guid; there is no Repository object here to load with it.
        /// </summary>
        [Required]
        [DataMember]
        public virtual Guid RepositoryID
        {
            get
            {
                return this.repositoryIDField;
            }
            set
            {
                this.repositoryIDField = value;
            }
        }

        /// <summary>
        /// XmlSerializer needs a parameterless constructor, and this one sets nothing.
        /// </summary>
        public Tag()
        {

        }

    }
}
