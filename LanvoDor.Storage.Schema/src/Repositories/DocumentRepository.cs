/*
 * Links a document to a repository by their Guid IDs and adds a status and a creation date, as an
 * entity derived from BaseEntity. It serializes with both XmlSerializer and DataContractSerializer
 * in the repository domain-model namespace. Each ID sits beside an optional navigation object
 * (Repository, Status). The properties only read and write fields, so nothing keeps an ID and its
 * object in agreement.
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
    public class DocumentRepository : BaseEntity
    {
        private Guid documentIDField;

        private Guid repositoryIDField;

        private Repository repositoryField;

        private int statusIDField;

        private Status statusField;

        private DateTime creationDateField;

        /// <summary>
        /// Required never fails for a Guid, because a Guid is never null, so validation does not
        /// reject Guid.Empty here.
        /// </summary>
        [Required]
        [DataMember]
        public virtual Guid DocumentID
        {
            get
            {
                return this.documentIDField;
            }
            set
            {
                this.documentIDField = value;
            }
        }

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
        /// When Repository is null, XmlSerializer writes an element marked xsi:nil instead of
        /// leaving it out; setting this object does not change RepositoryID.
        /// </summary>
        [System.Xml.Serialization.XmlElement(IsNullable = true)]
        [DataMember]
        public virtual Repository Repository
        {
            get
            {
                return this.repositoryField;
            }
            set
            {
                this.repositoryField = value;
            }
        }

        /// <summary>
        /// Required cannot fail on an int, so an unset StatusID of 0 still passes validation.
        /// </summary>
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
        /// CreationDate is not Required and nothing here gives it a default, so an unset value is
        /// DateTime.MinValue.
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
