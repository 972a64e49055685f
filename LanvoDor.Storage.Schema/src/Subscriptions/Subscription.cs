/*
 * Entity for a subscription: a provider, a connection string, a URL, a size in GB, a resource and
 * a default flag, added to the name, description, ID and status held by CatalogEntity. The two
 * full constructors set the same properties in the same way and differ only in whether the ID is a
 * new Guid or supplied by the caller. Both start StatusID at 1. The parameterless constructor sets
 * IsDefault to true, while the full constructors default it to false. It serializes with
 * XmlSerializer and DataContractSerializer.
 */
namespace LanvoDor.Storage.Schema.Subscriptions
{
    using LanvoDor.Common.Base.Schema;
    using System;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using System.ComponentModel.DataAnnotations;

    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schemas.lanvodor.com/storage/subscriptiondomainmodel_004.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://schemas.lanvodor.com/storage/subscriptiondomainmodel_004.xsd", IsNullable = false)]
    [DataContract(Namespace = "http://schemas.lanvodor.com/storage/subscriptiondomainmodel_004.xsd")]
    public class Subscription : CatalogEntity
    {
        private string connectionStringField;

        private double maxSizeGBField;

        private bool isDefaultField;

        private string uRLField;

        private int providerIDField;

        private Provider providerField;

        private Guid resourceIDField;

        private Resource resourceField;

        /// <summary>
        /// Each call gets a fresh ID from Guid.NewGuid, so two calls with the same arguments still
        /// give different IDs; the Provider and Resource objects stay null, and only their IDs are
        /// set.
        /// </summary>
        public Subscription(string name, string description, int providerId, string connString, string url, double maxSizeGB,
            Guid resourceId, bool isDefault = false)
        {
            this.Name = name;
            this.Description = description;
            // StatusID is fixed at 1; there is no parameter for it.
            this.StatusID = 1;
            this.ID = Guid.NewGuid();
            this.ProviderID = providerId;
            this.ConnectionString = connString;
            this.MaxSizeGB = maxSizeGB;
            this.ResourceID = resourceId;            
            this.URL = url;
            this.IsDefault = isDefault;
        }

        /// <summary>
        /// Same as the constructor above, but the ID comes from the caller with no check, so
        /// Guid.Empty is stored as given.
        /// </summary>
        public Subscription(Guid id, string name, string description, int providerId, string connString, string url, double maxSizeGB,
            Guid resourceId, bool isDefault = false)
        {
            this.Name = name;
            this.Description = description;
            this.StatusID = 1;
            this.ID = id;
            this.ProviderID = providerId;
            this.ConnectionString = connString;
            this.MaxSizeGB = maxSizeGB;
            this.ResourceID = resourceId;
            this.URL = url;
            this.IsDefault = isDefault;
        }

        /// <summary>
        /// XmlSerializer needs this constructor and runs it, so a document with no IsDefault
        /// element yields true; DataContractSerializer skips constructors, so there a missing value
        /// gives false.
        /// </summary>
        public Subscription()
        {
            this.isDefaultField = true;
        }

        /// <summary>
        /// With Required plus MaxLength(1024), null, blank or longer strings fail validation, but
        /// the content is never parsed here.
        /// </summary>
        [Required]
        [MaxLength(1024)]
        [DataMember]
        public virtual string ConnectionString
        {
            get
            {
                return this.connectionStringField;
            }
            set
            {
                this.connectionStringField = value;
            }
        }

        /// <summary>
        /// MaxSizeGB has no range check here, and Required cannot reject 0 or a negative value on a
        /// double.
        /// </summary>
        [Required]
        [DataMember]
        public virtual double MaxSizeGB
        {
            get
            {
                return this.maxSizeGBField;
            }
            set
            {
                this.maxSizeGBField = value;
            }
        }

        [Required]
        [DataMember]
        public virtual bool IsDefault
        {
            get
            {
                return this.isDefaultField;
            }
            set
            {
                this.isDefaultField = value;
            }
        }

        /// <summary>
        /// URL is stored as a plain string of at most 256 characters and is never parsed or checked
        /// as a URI.
        /// </summary>
        [Required]
        [MaxLength(256)]
        [DataMember]
        public virtual string URL
        {
            get
            {
                return this.uRLField;
            }
            set
            {
                this.uRLField = value;
            }
        }

        /// <summary>
        /// ProviderID and Provider are independent, so setting the Provider object leaves
        /// ProviderID unchanged.
        /// </summary>
        [Required]
        [DataMember]
        public virtual int ProviderID
        {
            get
            {
                return this.providerIDField;
            }
            set
            {
                this.providerIDField = value;
            }
        }

        [System.Xml.Serialization.XmlElement(IsNullable = true)]
        [DataMember]
        public virtual Provider Provider
        {
            get
            {
                return this.providerField;
            }
            set
            {
                this.providerField = value;
            }
        }

        /// <summary>
        /// ResourceID refers to a Resource by its Guid; the Resource object below is held
        /// separately.
        /// </summary>
        [Required]
        [DataMember]
        public virtual Guid ResourceID
        {
            get
            {
                return this.resourceIDField;
            }
            set
            {
                this.resourceIDField = value;
            }
        }

        [System.Xml.Serialization.XmlElement(IsNullable = true)]
        [DataMember]
        public virtual Resource Resource
        {
            get
            {
                return this.resourceField;
            }
            set
            {
                this.resourceField = value;
            }
        }
    }
}
