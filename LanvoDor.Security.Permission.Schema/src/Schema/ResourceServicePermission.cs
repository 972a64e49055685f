namespace LanvoDor.Security.Permission.Schema {
    using System.Runtime.Serialization;
    using System;
    
    
    /// <summary>
    /// There are no comments for ResourceServicePermission in the schema.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.lanvodor.com/security/permission/permissionsdomainmodel_005.xsd" +
        "")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://schemas.lanvodor.com/security/permission/permissionsdomainmodel_005.xsd", IsNullable=false)]
    [DataContractAttribute(Name="ResourceServicePermission", Namespace="http://schemas.lanvodor.com/security/permission/permissionsdomainmodel_005.xsd")]
    public class ResourceServicePermission : LanvoDor.Common.Base.Schema.BaseEntity {
        
        /// <summary>
        /// Capitalized field name. The serialized name comes from the ResourceID property, not from
        /// the field.
        /// </summary>
        private System.Guid ResourceIDField;

        /// <summary>
        /// This link keys on resource, identity and service permission together. Each is a Guid
        /// that passes Required even when empty.
        /// </summary>
        private System.Guid identityIDField;

        /// <summary>
        /// Optional owner, written as nil in XML when null.
        /// </summary>
        private System.Nullable<System.Guid> ownerIDField;

        private System.Guid servicePermissionIDField;

        private ServicePermission servicePermissionField;

        /// <summary>
        /// This duplicates the resource type key next to the optional ResourceType object, and
        /// nothing keeps the two consistent.
        /// </summary>
        private int resourceTypeIDField;

        private ResourceType resourceTypeField;

        /// <summary>
        /// false is the default when omitted, so an absent flag reads as a grant.
        /// </summary>
        private bool denyField;

        /// <summary>
        /// Has no Required attribute. If unset it is DateTime.MinValue, which readers may mistake
        /// for a real date.
        /// </summary>
        private System.DateTime creationDateField;

        /// <summary>
        /// Null is written as nil. Per PermissionToRelateParams, no due date means an unlimited
        /// permission.
        /// </summary>
        private System.Nullable<System.DateTime> dueDateField;

        /// <summary>
        /// A plain int, so 0 passes Required validation.
        /// </summary>
        private int statusIDField;

        private LanvoDor.Common.Base.Schema.Status statusField;

        /// <summary>
        /// There are no comments for the ResourceID property in the schema.
        /// </summary>
        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [DataMemberAttribute()]
        public virtual System.Guid ResourceID {
            get {
                return this.ResourceIDField;
            }
            set {
                this.ResourceIDField = value;
            }
        }
        
        /// <summary>
        /// There are no comments for the IdentityID property in the schema.
        /// </summary>
        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [DataMemberAttribute()]
        public virtual System.Guid IdentityID {
            get {
                return this.identityIDField;
            }
            set {
                this.identityIDField = value;
            }
        }
        
        /// <summary>
        /// There are no comments for the OwnerID property in the schema.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        [DataMemberAttribute()]
        public virtual System.Nullable<System.Guid> OwnerID {
            get {
                return this.ownerIDField;
            }
            set {
                this.ownerIDField = value;
            }
        }
        
        /// <summary>
        /// There are no comments for the ServicePermissionID property in the schema.
        /// </summary>
        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [DataMemberAttribute()]
        public virtual System.Guid ServicePermissionID {
            get {
                return this.servicePermissionIDField;
            }
            set {
                this.servicePermissionIDField = value;
            }
        }
        
        /// <summary>
        /// There are no comments for the ServicePermission property in the schema.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        [DataMemberAttribute()]
        public virtual ServicePermission ServicePermission {
            get {
                return this.servicePermissionField;
            }
            set {
                this.servicePermissionField = value;
            }
        }
        
        /// <summary>
        /// There are no comments for the ResourceTypeID property in the schema.
        /// </summary>
        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [DataMemberAttribute()]
        public virtual int ResourceTypeID {
            get {
                return this.resourceTypeIDField;
            }
            set {
                this.resourceTypeIDField = value;
            }
        }
        
        /// <summary>
        /// There are no comments for the ResourceType property in the schema.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        [DataMemberAttribute()]
        public virtual ResourceType ResourceType {
            get {
                return this.resourceTypeField;
            }
            set {
                this.resourceTypeField = value;
            }
        }
        
        /// <summary>
        /// There are no comments for the Deny property in the schema.
        /// </summary>
        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [DataMemberAttribute()]
        public virtual bool Deny {
            get {
                return this.denyField;
            }
            set {
                this.denyField = value;
            }
        }
        
        /// <summary>
        /// There are no comments for the CreationDate property in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public virtual System.DateTime CreationDate {
            get {
                return this.creationDateField;
            }
            set {
                this.creationDateField = value;
            }
        }
        
        /// <summary>
        /// There are no comments for the DueDate property in the schema.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        [DataMemberAttribute()]
        public virtual System.Nullable<System.DateTime> DueDate {
            get {
                return this.dueDateField;
            }
            set {
                this.dueDateField = value;
            }
        }
        
        /// <summary>
        /// There are no comments for the StatusID property in the schema.
        /// </summary>
        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [DataMemberAttribute()]
        public virtual int StatusID {
            get {
                return this.statusIDField;
            }
            set {
                this.statusIDField = value;
            }
        }
        
        /// <summary>
        /// There are no comments for the Status property in the schema.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        [DataMemberAttribute()]
        public virtual LanvoDor.Common.Base.Schema.Status Status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
    }
}
