namespace LanvoDor.Security.Permission.Schema {
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using LanvoDor.Common.Base.Schema;
    
    
    [Serializable()]
    [DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.lanvodor.com/security/permission/permissionsdomainmodel_005.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://schemas.lanvodor.com/security/permission/permissionsdomainmodel_005.xsd", IsNullable=false)]
	[System.Runtime.Serialization.DataContract(Name = "PermissionType", Namespace = "http://schemas.lanvodor.com/security/permission/permissionsdomainmodel_005.xsd")]
    public class PermissionType
        : LanvoDor.Common.Base.Schema.SchemaEntity {
        private int idField;
        
        private string nameField;
        
        private string descriptionField;
        
        [System.ComponentModel.DataAnnotations.Required()]
		[System.Runtime.Serialization.DataMember]
        public virtual int ID {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        [System.ComponentModel.DataAnnotations.Required()]
        [System.ComponentModel.DataAnnotations.MaxLength(100)]
		[System.Runtime.Serialization.DataMember]
        public virtual string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.ComponentModel.DataAnnotations.Required()]
        [System.ComponentModel.DataAnnotations.MaxLength(250)]
		[System.Runtime.Serialization.DataMember]
        public virtual string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
    }
}
