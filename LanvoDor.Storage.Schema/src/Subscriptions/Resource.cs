/*
 * Two types in the subscription domain-model namespace. ResourceType is a lookup of an int ID, a
 * name and a description. Resource is a CatalogEntity that points to a ResourceType by
 * ResourceTypeID plus an optional ResourceType object. Subscription refers to a Resource by a Guid
 * ResourceID. Unlike ProviderType and RepositoryType, ResourceType has no base class beyond
 * object, so it carries only the three properties declared here; both types serialize with
 * XmlSerializer and DataContractSerializer.
 */
namespace LanvoDor.Storage.Schema.Subscriptions
{
    using LanvoDor.Common.Base.Schema;
    using System;
    using System.Xml.Serialization;
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;
    using System.ComponentModel;


    /// <summary>
    /// Plain lookup class that does not derive from SchemaEntity, so none of that base type's
    /// members apply to it.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schemas.lanvodor.com/storage/subscriptiondomainmodel_004.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://schemas.lanvodor.com/storage/subscriptiondomainmodel_004.xsd", IsNullable = false)]
    [DataContract(Namespace = "http://schemas.lanvodor.com/storage/subscriptiondomainmodel_004.xsd")]
    public class ResourceType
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
        /// Required rejects null, empty or whitespace names, and MaxLength(100) rejects a
        /// 101-character name.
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
    }

    /// <summary>
    /// Resource adds only the type link to what CatalogEntity already holds.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schemas.lanvodor.com/storage/subscriptiondomainmodel_004.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://schemas.lanvodor.com/storage/subscriptiondomainmodel_004.xsd", IsNullable = false)]
    [DataContract(Namespace = "http://schemas.lanvodor.com/storage/subscriptiondomainmodel_004.xsd")]
    public class Resource : CatalogEntity
    {
        private int resourceTypeIDField;

        private ResourceType resourceTypeField;

        /// <summary>
        /// ResourceTypeID and ResourceType are independent fields, and assigning one leaves the
        /// other unchanged.
        /// </summary>
        [Required]
        [DataMember]
        public virtual int ResourceTypeID
        {
            get
            {
                return this.resourceTypeIDField;
            }
            set
            {
                this.resourceTypeIDField = value;
            }
        }

        /// <summary>
        /// XmlSerializer writes a null ResourceType as an xsi:nil element.
        /// </summary>
        [System.Xml.Serialization.XmlElement(IsNullable = true)]
        [DataMember]
        public virtual ResourceType ResourceType
        {
            get
            {
                return this.resourceTypeField;
            }
            set
            {
                this.resourceTypeField = value;
            }
        }
    }
}
