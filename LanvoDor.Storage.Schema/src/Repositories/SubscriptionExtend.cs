/*
 * Entity pairing a MaxConnections count with a repository type, derived from BaseEntity. The type
 * is held both as RepositoryTypeID and as an optional RepositoryType object. It serializes with
 * XmlSerializer and DataContractSerializer in the repository domain-model namespace, and its
 * accessors only read and write fields.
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
    public class SubscriptionExtend : BaseEntity
    {
        private int maxConnectionsField;

        private int repositoryTypeIDField;

        private RepositoryType repositoryTypeField;

        /// <summary>
        /// MaxConnections is a plain int with no range check here: Required cannot reject 0 or a
        /// negative count, since an int is never null.
        /// </summary>
        [Required]
        [DataMember]
        public virtual int MaxConnections
        {
            get
            {
                return this.maxConnectionsField;
            }
            set
            {
                this.maxConnectionsField = value;
            }
        }

        /// <summary>
        /// Setting RepositoryType does not change this ID; the two fields are independent and can
        /// disagree.
        /// </summary>
        [Required]
        [DataMember]
        public virtual int RepositoryTypeID
        {
            get
            {
                return this.repositoryTypeIDField;
            }
            set
            {
                this.repositoryTypeIDField = value;
            }
        }

        /// <summary>
        /// XmlSerializer emits a null object as an xsi:nil element.
        /// </summary>
        [System.Xml.Serialization.XmlElement(IsNullable = true)]
        [DataMember]
        public virtual RepositoryType RepositoryType
        {
            get
            {
                return this.repositoryTypeField;
            }
            set
            {
                this.repositoryTypeField = value;
            }
        }
    }

}
