namespace LanvoDor.Security.Permission.Schema {
    using System.Runtime.Serialization;
    using System;
    
    
    /// <summary>
    /// There are no comments for CategoryServicePermission in the schema.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.lanvodor.com/security/permission/permissionsdomainmodel_005.xsd" +
        "")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://schemas.lanvodor.com/security/permission/permissionsdomainmodel_005.xsd", IsNullable=false)]
    [DataContractAttribute(Name="CategoryServicePermission", Namespace="http://schemas.lanvodor.com/security/permission/permissionsdomainmodel_005.xsd")]
    public class CategoryServicePermission : LanvoDor.Common.Base.Schema.BaseEntity {
        
        /// <summary>
        /// The link is identified by CategoryID plus ServicePermissionID. Both are Guids that pass
        /// Required even when empty.
        /// </summary>
        private System.Guid categoryIDField;
        
        private Category categoryField;
        
        private System.Guid servicePermissionIDField;

        private ServicePermission servicePermissionField;

        /// <summary>
        /// Not marked Required. If never set it serializes as DateTime.MinValue rather than being
        /// left out.
        /// </summary>
        private System.DateTime creationDateField;

        /// <summary>
        /// Null is emitted as xsi:nil in XML. Elsewhere in these contracts a null due date on a
        /// relation means the permission does not expire.
        /// </summary>
        private System.Nullable<System.DateTime> dueDateField;

        /// <summary>
        /// StatusID and Status are kept separately, so a changed StatusID is not reflected in a
        /// Status object that has already been loaded.
        /// </summary>
        private int statusIDField;

        private LanvoDor.Common.Base.Schema.Status statusField;

        /// <summary>
        /// There are no comments for the CategoryID property in the schema.
        /// </summary>
        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [DataMemberAttribute()]
        public virtual System.Guid CategoryID {
            get {
                return this.categoryIDField;
            }
            set {
                this.categoryIDField = value;
            }
        }
        
        /// <summary>
        /// There are no comments for the Category property in the schema.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        [DataMemberAttribute()]
        public virtual Category Category {
            get {
                return this.categoryField;
            }
            set {
                this.categoryField = value;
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
