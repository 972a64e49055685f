/*
 * Entity for a repository with an owner identity Guid, a repository type, a status and a creation
 * date, derived from BaseEntity. DocumentRepository and RepositorySubscription refer to it through
 * a RepositoryID plus a Repository object. It refers to RepositoryType in the same way, through
 * RepositoryTypeID plus a RepositoryType object. It serializes with XmlSerializer and
 * DataContractSerializer in the repository domain-model namespace, and its accessors only read and
 * write fields.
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
    public class Repository : BaseEntity
    {

        private Guid ownerIdentityIDField;

        private int repositoryTypeIDField;

        private RepositoryType repositoryTypeField;

        private int statusIDField;

        private Status statusField;

        private DateTime creationDateField;
        
        /// <summary>
        /// Required does not reject Guid.Empty for a Guid, so an owner that was never set still
        /// validates.
        /// </summary>
        [Required]
        [DataMember]
        public virtual Guid OwnerIdentityID
        {
            get
            {
                return this.ownerIdentityIDField;
            }
            set
            {
                this.ownerIdentityIDField = value;
            }
        }

        /// <summary>
        /// RepositoryTypeID and RepositoryType are separate fields, and assigning one leaves the
        /// other unchanged, so the two can disagree.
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
        /// XmlSerializer writes a null RepositoryType as an xsi:nil element instead of leaving the
        /// element out.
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

        [Required]
        [DataMember]
        public virtual int StatusID
        {
            get
            {
                return this.statusIDField;
            }
            set
            {
                this.statusIDField = value;
            }
        }

        /// <summary>
        /// Status follows the same pairing as the type: it is not derived from StatusID.
        /// </summary>
        [System.Xml.Serialization.XmlElement(IsNullable = true)]
        [DataMember]
        public virtual Status Status
        {
            get
            {
                return this.statusField;
            }
            set
            {
                this.statusField = value;
            }
        }

        /// <summary>
        /// Defaults to DateTime.MinValue when not set.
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
