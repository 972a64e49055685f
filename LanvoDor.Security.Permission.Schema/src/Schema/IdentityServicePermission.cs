namespace LanvoDor.Security.Permission.Schema {
    using System.Runtime.Serialization;
    using System;
    
    
    /// <summary>
    /// There are no comments for IdentityServicePermission in the schema.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.lanvodor.com/security/permission/permissionsdomainmodel_005.xsd" +
        "")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://schemas.lanvodor.com/security/permission/permissionsdomainmodel_005.xsd", IsNullable=false)]
    [DataContractAttribute(Name="IdentityServicePermission", Namespace="http://schemas.lanvodor.com/security/permission/permissionsdomainmodel_005.xsd")]
    public class IdentityServicePermission : LanvoDor.Common.Base.Schema.BaseEntity {
        
        /// <summary>
        /// An identity-to-permission link. It carries its own Deny flag, so a grant and a denial
        /// are separate records for the same pair.
        /// </summary>
        private System.Guid servicePermissionIDField;
        
        private ServicePermission servicePermissionField;
        
        /// <summary>
        /// Required is ineffective against Guid.Empty for this and the other Guid keys of the link.
        /// </summary>
        private System.Guid identityIDField;

        /// <summary>
        /// Nullable, so a link may have no owner. It serializes as nil in XML when null.
        /// </summary>
        private System.Nullable<System.Guid> ownerIDField;

        /// <summary>
        /// It defaults to false, meaning not denied, when the sender omits it, because bool has no
        /// null state.
        /// </summary>
        private bool denyField;

        /// <summary>
        /// Left at DateTime.MinValue when unset, since no constructor assigns it.
        /// </summary>
        private System.DateTime creationDateField;

        /// <summary>
        /// Null is written as nil rather than omitted, so XML readers must accept nil here.
        /// </summary>
        private System.Nullable<System.DateTime> dueDateField;

        private int statusIDField;

        private LanvoDor.Common.Base.Schema.Status statusField;

        /// <summary>
        /// ResourceID is also Required, so each identity permission is scoped to one resource.
        /// Guid.Empty still passes validation.
        /// </summary>
        private System.Guid resourceIDField;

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
        
        /// <summary>
        /// There are no comments for the ResourceID property in the schema.
        /// </summary>
        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [DataMemberAttribute()]
        public virtual System.Guid ResourceID {
            get {
                return this.resourceIDField;
            }
            set {
                this.resourceIDField = value;
            }
        }
    }
}
