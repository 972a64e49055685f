/*
 * Catalog entry for a provider with an int ID, name, description, a PluginID string and a provider
 * type, derived from SchemaEntity. It serializes with XmlSerializer and DataContractSerializer in
 * the subscription domain-model namespace. Subscription points to it through ProviderID plus a
 * Provider object, and it points to ProviderType through ProviderTypeID plus a ProviderType
 * object. All properties only read and write fields, so the length limits apply only when
 * data-annotation validation runs.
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
    public class Provider : SchemaEntity
    {
        private int idField;

        private string nameField;

        private string descriptionField;

        private string pluginIDField;

        private int providerTypeIDField;

        private ProviderType providerTypeField;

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
        /// Name allows up to 100 characters, and Required rejects null or blank values.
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

        /// <summary>
        /// PluginID is a string of at most 36 characters; Required also rejects empty or whitespace
        /// values, and no format check happens here.
        /// </summary>
        [Required]
        [MaxLength(36)]
        [DataMember]
        public virtual string PluginID
        {
            get
            {
                return this.pluginIDField;
            }
            set
            {
                this.pluginIDField = value;
            }
        }

        /// <summary>
        /// ProviderTypeID and ProviderType are separate fields, so assigning the object leaves the
        /// ID as it was.
        /// </summary>
        [Required]
        [DataMember]
        public virtual int ProviderTypeID
        {
            get
            {
                return this.providerTypeIDField;
            }
            set
            {
                this.providerTypeIDField = value;
            }
        }

        /// <summary>
        /// XmlSerializer writes a null value as an xsi:nil element.
        /// </summary>
        [System.Xml.Serialization.XmlElement(IsNullable = true)]
        [DataMember]
        public virtual ProviderType ProviderType
        {
            get
            {
                return this.providerTypeField;
            }
            set
            {
                this.providerTypeField = value;
            }
        }
    }
}
