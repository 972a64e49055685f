/*
 * Lookup entity for a provider type, derived from SchemaEntity, with an int ID, a Name of at most
 * 100 characters and a Description of at most 250. Provider refers to it by ProviderTypeID. It
 * serializes with XmlSerializer and DataContractSerializer in the subscription domain-model
 * namespace.
 */
namespace LanvoDor.Storage.Schema.Subscriptions
{
    using LanvoDor.Common.Base.Schema;
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Xml.Serialization;
    using System.Runtime.Serialization;
    using System.ComponentModel;


    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schemas.lanvodor.com/storage/subscriptiondomainmodel_004.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://schemas.lanvodor.com/storage/subscriptiondomainmodel_004.xsd", IsNullable = false)]
    [DataContract(Namespace = "http://schemas.lanvodor.com/storage/subscriptiondomainmodel_004.xsd")]
    public class ProviderType : SchemaEntity
    {
        private int idField;
        private string nameField;
        private string descriptionField;

        /// <summary>
        /// Nothing here assigns ID, and Required cannot reject 0 for an int.
        /// </summary>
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
        /// Description is also Required, so a null, empty or whitespace value fails validation even
        /// though the text is only descriptive.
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
