namespace LanvoDor.Security.Permission.Schema {
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using LanvoDor.Common.Base.Schema;
    
    
    [Serializable()]
    [DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.lanvodor.com/security/permission/permissionsdomainmodel_005.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://schemas.lanvodor.com/security/permission/permissionsdomainmodel_005.xsd", IsNullable=false)]
	[System.Runtime.Serialization.DataContract(Name = "Permission", Namespace = "http://schemas.lanvodor.com/security/permission/permissionsdomainmodel_005.xsd")]
    public class Permission
        : LanvoDor.Common.Base.Schema.CatalogEntity {
        private int permissionTypeIDField;
        
        private string versionField;

        private PermissionType permissionTypeField;
        
        public Permission() {
            this.versionField = "1.0.0";
        }
        
        [System.ComponentModel.DataAnnotations.Required()]
		[System.Runtime.Serialization.DataMember]
        public virtual int PermissionTypeID {
            get {
                return this.permissionTypeIDField;
            }
            set {
                this.permissionTypeIDField = value;
            }
        }
        
        [System.ComponentModel.DataAnnotations.Required()]
        [System.ComponentModel.DataAnnotations.MaxLength(8)]
		[System.Runtime.Serialization.DataMember]
        public virtual string Version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
		[System.Runtime.Serialization.DataMember]
        public virtual PermissionType PermissionType {
            get {
                return this.permissionTypeField;
            }
            set {
                this.permissionTypeField = value;
            }
        }
    }
}
