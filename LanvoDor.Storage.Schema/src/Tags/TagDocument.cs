/*
 * Links a tag to a document by TagID and DocumentID Guids, with an optional Tag object, a status
 * and a creation date, derived from BaseEntity. Unlike the other entities here, its constructor
 * assigns a new Guid ID and the current UTC time. It serializes with XmlSerializer and
 * DataContractSerializer in the tag domain-model namespace.
 */
namespace LanvoDor.Storage.Schema.Tags
{
    using LanvoDor.Common.Base.Schema;
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Xml.Serialization;
    using System.Runtime.Serialization;
    using System.ComponentModel;


    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schemas.lanvodor.com/storage/tagdomainmodel_002.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://schemas.lanvodor.com/storage/tagdomainmodel_002.xsd", IsNullable = false)]
    [DataContract(Namespace = "http://schemas.lanvodor.com/storage/tagdomainmodel_002.xsd")]
    public class TagDocument : BaseEntity
    {
        private Guid tagIDField;

        private Tag tagField;

        private Guid documentIDField;

        private int statusIDField;

        private Status statusField;

        private DateTime creationDateField;

        /// <summary>
        /// XmlSerializer runs this constructor and then overwrites ID and CreationDate with any
        /// values found in the document; DataContractSerializer skips constructors, so missing
        /// elements there leave Guid.Empty and DateTime.MinValue.
        /// </summary>
        public TagDocument()
        {
            this.ID = Guid.NewGuid();
            // Uses UtcNow rather than Now, so the stamp has DateTimeKind.Utc.
            this.CreationDate = System.DateTime.UtcNow;
        }

        [Required]
        [DataMember]
        public virtual Guid TagID
        {
            get
            {
                return this.tagIDField;
            }
            set
            {
                this.tagIDField = value;
            }
        }

        /// <summary>
        /// Setting Tag does not update TagID, and XmlSerializer writes a null Tag as xsi:nil.
        /// </summary>
        [System.Xml.Serialization.XmlElement(IsNullable = true)]
        [DataMember]
        public virtual Tag Tag
        {
            get
            {
                return this.tagField;
            }
            set
            {
                this.tagField = value;
            }
        }

        /// <summary>
        /// Only the Guid is held for the document; there is no navigation object for it.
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

        /// <summary>
        /// Required cannot reject 0 for an int StatusID.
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
