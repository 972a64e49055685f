/*
 * Join entity between a repository and a subscription, with its own int ID, a Group number and a
 * status, derived from SchemaEntity. The repository side holds both RepositoryID and a Repository
 * object. The subscription side is only a SubscriptionID Guid with no navigation object. It
 * serializes with XmlSerializer and DataContractSerializer in the repository domain-model
 * namespace and has no creation date.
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
    public class RepositorySubscription : SchemaEntity
    {

        private int idField;

        private Guid repositoryIDField;

        private Repository repositoryField;

        private Guid subscriptionIDField;

        private int groupField;

        private int statusIDField;

        private Status statusField;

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
        /// Setting Repository does not update RepositoryID, and XmlSerializer writes a null value
        /// as xsi:nil.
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
        /// Only the Guid is kept for the subscription, so loading the Subscription itself is left
        /// to code that reads this ID.
        /// </summary>
        [Required]
        [DataMember]
        public virtual Guid SubscriptionID
        {
            get
            {
                return this.subscriptionIDField;
            }
            set
            {
                this.subscriptionIDField = value;
            }
        }

        /// <summary>
        /// Group is a plain int with no range check here.
        /// </summary>
        [Required]
        [DataMember]
        public virtual int Group
        {
            get
            {
                return this.groupField;
            }
            set
            {
                this.groupField = value;
            }
        }

        /// <summary>
        /// Required does not reject 0 for an int.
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

        /// <summary>
        /// Status and StatusID are independent fields, and nothing keeps them in step.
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
    }
}
