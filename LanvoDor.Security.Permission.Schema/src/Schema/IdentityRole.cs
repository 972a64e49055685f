namespace LanvoDor.Security.Permission.Schema {
    using System.Runtime.Serialization;
    using System;
    
    
    /// <summary>
    /// There are no comments for IdentityRole in the schema.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.lanvodor.com/security/permission/permissionsdomainmodel_005.xsd" +
        "")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://schemas.lanvodor.com/security/permission/permissionsdomainmodel_005.xsd", IsNullable=false)]
    [DataContractAttribute(Name="IdentityRole", Namespace="http://schemas.lanvodor.com/security/permission/permissionsdomainmodel_005.xsd")]
    public class IdentityRole : LanvoDor.Common.Base.Schema.BaseEntity {
        
        /// <summary>
        /// An identity-to-role link. The identity is mandatory, while OwnerID below is nullable, so
        /// an owner may be absent.
        /// </summary>
        private System.Guid identityIDField;
        
        /// <summary>
        /// Written as xsi:nil in XML when null, unlike the required Guid OwnerID on Role and
        /// RoleServicePermission.
        /// </summary>
        private System.Nullable<System.Guid> ownerIDField;
        
        private System.Guid roleIDField;
        
        private Role roleField;
        
        /// <summary>
        /// There is no Required attribute and no default assignment, so an unset value travels as
        /// DateTime.MinValue.
        /// </summary>
        private System.DateTime creationDateField;
        
        /// <summary>
        /// Null is emitted as nil. A value bounds how long the role assignment applies, as with the
        /// other links.
        /// </summary>
        private System.Nullable<System.DateTime> dueDateField;
        
        /// <summary>
        /// 0 passes Required, so validation does not prove a status was chosen.
        /// </summary>
        private int statusIDField;
        
        private LanvoDor.Common.Base.Schema.Status statusField;

        /// <summary>
        /// The field name starts with a capital letter, unlike its siblings. Only the property name
        /// ResourceID reaches the contract, so renaming the field does not change the wire format.
        /// </summary>
        private System.Guid ResourceIDField;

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
                return this.ResourceIDField;
            }
            set {
                this.ResourceIDField = value;
            }
        }
    }
}
