namespace LanvoDor.Security.Permission.Schema {
    using System.Runtime.Serialization;
    using System;
    
    
    /// <summary>
    /// There are no comments for RoleServicePermission in the schema.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.lanvodor.com/security/permission/permissionsdomainmodel_005.xsd" +
        "")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://schemas.lanvodor.com/security/permission/permissionsdomainmodel_005.xsd", IsNullable=false)]
    [DataContractAttribute(Name="RoleServicePermission", Namespace="http://schemas.lanvodor.com/security/permission/permissionsdomainmodel_005.xsd")]
    public class RoleServicePermission : LanvoDor.Common.Base.Schema.BaseEntity {
        
        /// <summary>
        /// Required cannot catch an empty RoleID or ServicePermissionID, because both are value
        /// types.
        /// </summary>
        private System.Guid roleIDField;
        
        private Role roleField;
        
        private System.Guid servicePermissionIDField;

        private ServicePermission servicePermissionField;

        /// <summary>
        /// Unlike the identity and resource links, the owner here is a required non-nullable Guid,
        /// so every role link always carries an owner value.
        /// </summary>
        private System.Guid ownerIDField;

        /// <summary>
        /// Deny stores an explicit denial for the role rather than the absence of a grant. Being a
        /// bool, it defaults to false, meaning allow, when omitted.
        /// </summary>
        private bool denyField;

        /// <summary>
        /// Defaults to DateTime.MinValue when unset, since nothing here fills it in.
        /// </summary>
        private System.DateTime creationDateField;

        /// <summary>
        /// This member has no XmlElement(IsNullable=true), so in XML a null due date is left out
        /// instead of written as nil. Other link types write nil.
        /// </summary>
        private System.Nullable<System.DateTime> dueDateField;

        private int statusIDField;

        private LanvoDor.Common.Base.Schema.Status statusField;

        /// <summary>
        /// There are no comments for the RoleID property in the schema.
        /// </summary>
        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [DataMemberAttribute()]
        public virtual System.Guid RoleID {
            get {
                return this.roleIDField;
            }
            set {
                this.roleIDField = value;
            }
        }
        
        /// <summary>
        /// There are no comments for the Role property in the schema.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        [DataMemberAttribute()]
        public virtual Role Role {
            get {
                return this.roleField;
            }
            set {
                this.roleField = value;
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
        /// There are no comments for the OwnerID property in the schema.
        /// </summary>
        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [DataMemberAttribute()]
        public virtual System.Guid OwnerID {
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
