/*
 * File metadata record that adds to BaseEntity the identity, type, size, hashes, location,
 * version, owner and date stamps of a stored file. Each value lives in a private field behind a
 * virtual property, so subclasses can override access. The type is marked for binary, XML and
 * data-contract serialization under one shared namespace. Under DataContract only the DataMember
 * properties are serialized, and the DataAnnotations attributes set the limits that a validator
 * checks.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using LanvoDor.Common.Base.Schema;

namespace LanvoDor.Storage.Schema.Metadata
{
    /// <summary>
    /// Definción de la clase de BaseMetaData basado en JSon Schema
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute (Namespace = "http://schemas.example/storage/basemetadatadomainmodel_002.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://schemas.example/storage/basemetadatadomainmodel_002.xsd", IsNullable = false)]
    [DataContract (Name = @"BaseMetadata", Namespace = "http://schemas.example/storage/basemetadatadomainmodel_002.xsd")]

    public class BaseMetadata : BaseEntity
    {
        /// <summary>
        ///  Id del archivo
        /// </summary>
        private System.Guid fileIDField;

        /// <summary>
        /// Tipo de archivo 
        /// </summary>
        private string typeFileField;

        /// <summary>
        /// Extensión de archivo
        /// </summary>
        private string extensionFileField;

        /// <summary>
        /// Tamaño de archivo
        /// </summary>
        private double sizeFileField;

        /// <summary>
        /// Hash del archivo
        /// </summary>
        private string hashFileField;

        /// <summary>
        /// URI del archivo
        /// </summary>
        private string uRIField;

        /// <summary>
        /// Hash de la metadata
        /// </summary>
        private string hashMetadataField;

        /// <summary>
        /// Versión del archivo
        /// </summary>
        private string versionField;

        /// <summary>
        /// ID del Propietario
        /// </summary>
        private System.Guid ownerIDField;

        /// <summary>
        /// Fecha de creación del archivo
        /// </summary>
        private string creationDateFileField;

        /// <summary>
        /// Timestamp del archivo
        /// </summary>
        private string timestampFileField;

        /// <summary>
        /// Constructor por default de BaseMetadata
        /// </summary>
        public BaseMetadata()
        {
            // Every new instance starts at version 1.0.0, which is five characters and within the
            // eight Version allows; all other strings start null and fail Required until they are
            // set.
            this.versionField = "1.0.0";
        }

        /// <summary>
        /// Propiedad de FileID 
        /// </summary>
        [Required]
        [DataMember]
        public virtual System.Guid FileID
        {
            // FileID is Guid.Empty until set; being a value type it is never null, so Required
            // always passes for it.
            get
            {
                return this.fileIDField;
            }
            set
            {
                this.fileIDField = value;
            }
        }

        /// <summary>
        /// Propiedad de TypeFile
        /// </summary>
        [Required]
        [MaxLength(20)]
        [DataMember]
        public virtual string TypeFile
        {
            get
            {
                return this.typeFileField;
            }
            set
            {
                this.typeFileField = value;
            }
        }

        /// <summary>
        /// Extension allows 255 characters, far more than the 20 of TypeFile; under default
        /// settings a null, empty or whitespace string fails Required.
        /// </summary>
        [Required]
        [MaxLength(255)]
        [DataMember]
        public virtual string ExtensionFile
        {
            get
            {
                return this.extensionFileField;
            }
            set
            {
                this.extensionFileField = value;
            }
        }


        /// <summary>
        /// Required never fails on this double, since a value type is never null; a size left at 0
        /// passes validation, and no unit is fixed here.
        /// </summary>
        [Required]
        [DataMember]
        public virtual double SizeFile
        {
            get
            {
                return this.sizeFileField;
            }
            set
            {
                this.sizeFileField = value;
            }
        }

        /// <summary>
        /// The two hash strings and URI carry no MaxLength, so only null or empty values are
        /// rejected and any length is accepted.
        /// </summary>
        [Required]
        [DataMember]
        public virtual string HashFile
        {
            get
            {
                return this.hashFileField;
            }
            set
            {
                this.hashFileField = value;
            }
        }

        [Required]
        [DataMember]
        public virtual string URI
        {
            get
            {
                return this.uRIField;
            }
            set
            {
                this.uRIField = value;
            }
        }


        [Required]
        [DataMember]
        public virtual string HashMetadata
        {
            get
            {
                return this.hashMetadataField;
            }
            set
            {
                this.hashMetadataField = value;
            }
        }

        /// <summary>
        /// MaxLength(8) accepts the default 1.0.0 and values up to, for example, 10.20.30 with
        /// eight characters, but 100.20.30 fails.
        /// </summary>
        [Required]
        [MaxLength(8)]
        [DataMember]
        public virtual string Version
        {
            get
            {
                return this.versionField;
            }
            set
            {
                this.versionField = value;
            }
        }

        /// <summary>
        /// As with FileID, Required cannot reject Guid.Empty here, so an unset owner passes
        /// validation.
        /// </summary>
        [Required]
        [DataMember]
        public virtual System.Guid OwnerID
        {
            get
            {
                return this.ownerIDField;
            }
            set
            {
                this.ownerIDField = value;
            }
        }


        /// <summary>
        /// The creation date is kept as text rather than DateTime and limited to 24 characters; no
        /// format is enforced, so any string within that length validates.
        /// </summary>
        [Required]
        [MaxLength(24)]
        [DataMember]
        public virtual string CreationDateFile
        {
            get
            {
                return this.creationDateFileField;
            }
            set
            {
                this.creationDateFileField = value;
            }
        }

        /// <summary>
        /// The timestamp follows the same 24-character text rule, and nothing here ties it to
        /// CreationDateFile or checks their order.
        /// </summary>
        [Required]
        [MaxLength(24)]
        [DataMember]
        public virtual string TimestampFile
        {
            get
            {
                return this.timestampFileField;
            }
            set
            {
                this.timestampFileField = value;
            }
        }
    }
}
