/*
 * Lookup entity for a repository type, derived from SchemaEntity, with an int ID, a name of at
 * most 100 characters and a description of at most 250. Repository and SubscriptionExtend point to
 * it by RepositoryTypeID. It serializes with XmlSerializer and DataContractSerializer in the
 * repository domain-model namespace.
 */
namespace LanvoDor.Storage.Schema.Repositories
{
    using LanvoDor.Common.Base.Schema;
    using System;
    using System.Xml.Serialization;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Runtime.Serialization;
    using System.ComponentModel;


    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schemas.lanvodor.com/storage/repositorydomainmodel_006.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://schemas.lanvodor.com/storage/repositorydomainmodel_006.xsd", IsNullable = false)]
    [DataContract(Namespace = "http://schemas.lanvodor.com/storage/repositorydomainmodel_006.xsd")]
    public class RepositoryType : SchemaEntity
    {
        private int idField;
        private string nameField;
        private string descriptionField;

        [Required]
        [DataMember]
        public virtual int ID
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        /// <summary>
        /// By default Required rejects null, empty and whitespace-only names, and MaxLength(100)
        /// rejects a 101-character name.
        /// </summary>
        [Required]
        [MaxLength(100)]
        [DataMember]
        public virtual string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        /// <summary>
        /// Description is also Required, so an empty description fails validation; its upper limit
        /// is 250 characters.
        /// </summary>
        [Required]
        [MaxLength(250)]
        [DataMember]
        public virtual string Description
        {
            get
            {
                return this.descriptionField;
            }
            set
            {
                this.descriptionField = value;
            }
        }
    }
}
