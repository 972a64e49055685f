namespace LanvoDor.Security.Permission.Schema {
    using System.Runtime.Serialization;
    using System;
    
    
    /// <summary>
    /// There are no comments for Role in the schema.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.lanvodor.com/security/permission/permissionsdomainmodel_005.xsd" +
        "")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://schemas.lanvodor.com/security/permission/permissionsdomainmodel_005.xsd", IsNullable=false)]
    [DataContractAttribute(Name="Role", Namespace="http://schemas.lanvodor.com/security/permission/permissionsdomainmodel_005.xsd")]
    public class Role : LanvoDor.Common.Base.Schema.CatalogEntity {
        
        /// <summary>
        /// Required only rejects null, and a Guid is never null, so Guid.Empty passes validation as
        /// an owner.
        /// </summary>
        private System.Guid ownerIDField;
        
        /// <summary>
        /// Holds the role type key on its own. Nothing here keeps it in step with RoleType.Id, so
        /// callers must set both to agree.
        /// </summary>
        private int roleTypeIDField;
        
        private string versionField;
        
        /// <summary>
        /// Optional related object. It is written as xsi:nil in XML when absent, while RoleTypeID
        /// still carries the key.
        /// </summary>
        private RoleType roleTypeField;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="Role"/> class.
        /// </summary>
        public Role() {
            // Defaults every new role to "1.0.0", which is five characters and fits within the
            // MaxLength of 8 on Version. Deserialized data can overwrite it, including with null.
            this.versionField = "1.0.0";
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
        /// There are no comments for the RoleTypeID property in the schema.
        /// </summary>
        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [DataMemberAttribute()]
        public virtual int RoleTypeID {
            get {
                return this.roleTypeIDField;
            }
            set {
                this.roleTypeIDField = value;
            }
        }
        
        /// <summary>
        /// There are no comments for the Version property in the schema.
        /// </summary>
        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(8)]
        [DataMemberAttribute()]
        public virtual string Version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }
        
        /// <summary>
        /// There are no comments for the RoleType property in the schema.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        [DataMemberAttribute()]
        public virtual RoleType RoleType {
            get {
                return this.roleTypeField;
            }
            set {
                this.roleTypeField = value;
            }
        }
    }
}
