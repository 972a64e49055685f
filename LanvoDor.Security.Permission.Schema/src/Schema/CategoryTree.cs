namespace LanvoDor.Security.Permission.Schema {
    using System.Runtime.Serialization;
    using System;
    
    
    /// <summary>
    /// There are no comments for CategoryTree in the schema.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.lanvodor.com/security/permission/permissionsdomainmodel_005.xsd" +
        "")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://schemas.lanvodor.com/security/permission/permissionsdomainmodel_005.xsd", IsNullable=false)]
    [DataContractAttribute(Name="CategoryTree", Namespace="http://schemas.lanvodor.com/security/permission/permissionsdomainmodel_005.xsd")]
    public class CategoryTree : LanvoDor.Common.Base.Schema.BaseEntity {
        
        /// <summary>
        /// Required does not reject Guid.Empty here, so an unset category id passes annotation
        /// validation.
        /// </summary>
        private System.Guid categoryIDField;
        
        private Category categoryField;
        
        /// <summary>
        /// This is a non-nullable Guid, so a top-level node cannot express "no parent" as null. Any
        /// such marker value has to be agreed with the data store.
        /// </summary>
        private System.Guid parentCategoryIDField;
        
        /// <summary>
        /// The navigation objects are optional and serialize as nil when absent. The ID fields are
        /// what identify the link, and nothing syncs the two.
        /// </summary>
        private Category parentCategoryField;
        
        /// <summary>
        /// A plain int, so 0 passes the Required check when the status was never set.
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
        /// There are no comments for the ParentCategoryID property in the schema.
        /// </summary>
        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [DataMemberAttribute()]
        public virtual System.Guid ParentCategoryID {
            get {
                return this.parentCategoryIDField;
            }
            set {
                this.parentCategoryIDField = value;
            }
        }
        
        /// <summary>
        /// There are no comments for the ParentCategory property in the schema.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        [DataMemberAttribute()]
        public virtual Category ParentCategory {
            get {
                return this.parentCategoryField;
            }
            set {
                this.parentCategoryField = value;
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
