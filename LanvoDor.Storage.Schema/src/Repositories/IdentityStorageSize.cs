/*
 * Records a size figure for a resource and an identity, keyed by IdentityID and ResourceID Guids
 * plus an int ResourceTypeID, with a creation date. It derives from BaseEntity and serializes with
 * XmlSerializer and DataContractSerializer in the repository domain-model namespace. Unlike
 * DocumentRepository it holds no navigation objects, only raw IDs, so nothing here ties
 * ResourceTypeID to a type record.
 */
namespace LanvoDor.Storage.Schema.Repositories
{
    using LanvoDor.Common.Base.Schema;
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Xml.Serialization;
    using System.Runtime.Serialization;
    using System.ComponentModel;


    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schemas.lanvodor.com/storage/repositorydomainmodel_006.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://schemas.lanvodor.com/storage/repositorydomainmodel_006.xsd", IsNullable = false)]
    [DataContract(Namespace = "http://schemas.lanvodor.com/storage/repositorydomainmodel_006.xsd")]
    public class IdentityStorageSize : BaseEntity
    {

        private Guid identityIDField;
        private Guid resourceIDField;

        private int resourceTypeIDField;

        private double sizeField;

        private DateTime creationDateField;

        [Required]
        [DataMember]
        public virtual Guid IdentityID
        {
            get
            {
                return this.identityIDField;
            }
            set
            {
                this.identityIDField = value;
            }
        }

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

        /// <summary>
        /// ResourceTypeID is a bare int; there is no navigation property, and nothing here limits
        /// it to known type IDs.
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
        /// Size is a double with no unit or range set here; Required cannot reject 0 or a negative
        /// value, since a double is never null.
        /// </summary>
        [Required]
        [DataMember]
        public virtual double Size
        {
            get
            {
                return this.sizeField;
            }
            set
            {
                this.sizeField = value;
            }
        }

        /// <summary>
        /// Without an explicit value this is DateTime.MinValue.
        /// </summary>
        [DataMember]
        public virtual DateTime CreationDate
        {
            get
            {
                return this.creationDateField;
            }
            set
            {
                this.creationDateField = value;
            }
        }
    }
}
