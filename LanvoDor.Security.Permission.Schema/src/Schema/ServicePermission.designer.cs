namespace LanvoDor.Security.Permission.Schema {
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using LanvoDor.Common.Base.Schema;
    
    
    [Serializable()]
    [DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.lanvodor.com/security/permission/permissionsdomainmodel_005.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://schemas.lanvodor.com/security/permission/permissionsdomainmodel_005.xsd", IsNullable=false)]
	[System.Runtime.Serialization.DataContract(Name = "ServicePermission", Namespace = "http://schemas.lanvodor.com/security/permission/permissionsdomainmodel_005.xsd")]
    public class ServicePermission : LanvoDor.Common.Base.Schema.BaseEntity  {
        private Guid serviceIDField;
        private Service serviceField;
        private Guid permissionIDField;
        private Permission permissionField;
        private int statusIDField;
        private Status statusField;
        
        [System.ComponentModel.DataAnnotations.Required()]
		[System.Runtime.Serialization.DataMember]
        public virtual Guid ServiceID {
            get {
                return this.serviceIDField;
            }
            set {
                this.serviceIDField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
		[System.Runtime.Serialization.DataMember]
        public virtual Service Service {
            get {
                return this.serviceField;
            }
            set {
                this.serviceField = value;
            }
        }
        
        [System.ComponentModel.DataAnnotations.Required()]
		[System.Runtime.Serialization.DataMember]
        public virtual Guid PermissionID {
            get {
                return this.permissionIDField;
            }
            set {
                this.permissionIDField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
		[System.Runtime.Serialization.DataMember]
        public virtual Permission Permission {
            get {
                return this.permissionField;
            }
            set {
                this.permissionField = value;
            }
        }
        
        [System.ComponentModel.DataAnnotations.Required()]
		[System.Runtime.Serialization.DataMember]
        public virtual int StatusID {
            get {
                return this.statusIDField;
            }
            set {
                this.statusIDField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
		[System.Runtime.Serialization.DataMember]
        public virtual Status Status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
    }
}
