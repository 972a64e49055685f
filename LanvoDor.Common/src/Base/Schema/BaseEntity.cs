using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace LanvoDor.Common.Base.Schema
{
    /// <summary>
    /// An entity of the platform's stores: its key, whether it is live, when it was deleted
    /// (logically) and when it was last written.
    /// </summary>
    [Serializable]
    [DataContract]
    public class BaseEntity
    {
        [Key]
        [DataMember]
        public virtual Guid ID { get; set; }

        [DataMember]
        public virtual bool Active { get; set; }

        [DataMember]
        public virtual DateTime? DeleteDate { get; set; }

        [DataMember]
        public virtual DateTime Timestamp { get; set; }
    }

    /// <summary>
    /// A catalog entry: an entity with a name, a description, a status and its creation date.
    /// </summary>
    [Serializable]
    [DataContract]
    public class CatalogEntity : BaseEntity
    {
        [DataMember]
        public virtual string Name { get; set; }

        [DataMember]
        public virtual string Description { get; set; }

        [DataMember]
        public virtual DateTime CreationDate { get; set; }

        [DataMember]
        public virtual int StatusID { get; set; }
    }

    /// <summary>
    /// Data that belongs to one company (the work identity).
    /// </summary>
    public interface ICompanyData
    {
        Guid company { get; set; }
    }

    /// <summary>
    /// A catalog entry that belongs to one company.
    /// </summary>
    [Serializable]
    [DataContract]
    public class IdentityCatalogEntity : CatalogEntity, ICompanyData
    {
        [DataMember]
        public virtual Guid company { get; set; }
    }

    /// <summary>
    /// A data record that belongs to one company.
    /// </summary>
    [Serializable]
    [DataContract]
    public class DataEntityBase : BaseEntity, ICompanyData
    {
        [DataMember]
        public virtual Guid company { get; set; }
    }

    /// <summary>
    /// Base of the fixed lookup tables of a schema (types, statuses), which carry their own keys.
    /// </summary>
    [Serializable]
    [DataContract]
    public class SchemaEntity
    {
    }

    /// <summary>
    /// A status of the lookup table that entities point at through StatusID.
    /// </summary>
    [Serializable]
    [DataContract]
    public class Status : SchemaEntity
    {
        [Key]
        [DataMember]
        public virtual int ID { get; set; }

        [DataMember]
        public virtual string Name { get; set; }

        [DataMember]
        public virtual string Description { get; set; }
    }
}
