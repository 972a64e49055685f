/*
 * Entity for a named component with an int ID, an int Group and a status, derived from
 * SchemaEntity. It serializes with XmlSerializer and DataContractSerializer in the repository
 * domain-model namespace. The properties wrap private fields with no logic, so the 100-character
 * name cap is enforced only when data-annotation validation runs.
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
    public class GroupComponentsApp : SchemaEntity
    {
        private int idField;

        private string nameComponentField;

        private int groupField;

        private int statusIDField;

        private Status statusField;

        private DateTime creationDateField;

        /// <summary>
        /// Nothing here assigns ID, and Required cannot reject 0 because an int is never null.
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

        /// <summary>
        /// By default Required rejects null, empty and whitespace-only strings, and MaxLength(100)
        /// rejects longer names; for example, a 101-character name fails.
        /// </summary>
        [Required]
        [MaxLength(100)]
        [DataMember]
        public virtual string NameComponent
        {
            get
            {
                return this.nameComponentField;
            }
            set
            {
                this.nameComponentField = value;
            }
        }

        /// <summary>
        /// Group is a plain int with no range check, and Required does not reject 0.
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
        /// XmlSerializer writes a null Status as an xsi:nil element; StatusID is held separately
        /// and is not updated when this is set.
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
        /// Left unset, this stays DateTime.MinValue.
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
