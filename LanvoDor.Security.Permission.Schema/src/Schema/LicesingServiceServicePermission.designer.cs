namespace LanvoDor.Security.Permission.Schema {
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using LanvoDor.Common.Base.Schema;
    
    
    [Serializable()]
    [DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.lanvodor.com/security/permission/permissionsdomainmodel_005.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://schemas.lanvodor.com/security/permission/permissionsdomainmodel_005.xsd", IsNullable=false)]
	[System.Runtime.Serialization.DataContract(Name = "LicesingServiceServicePermission", Namespace = "http://schemas.lanvodor.com/security/permission/permissionsdomainmodel_005.xsd")]
    public class LicesingServiceServicePermission
        : LanvoDor.Common.Base.Schema.BaseEntity {
        private Guid servicePermissionIDField;
        
        private Guid licensingServiceIDField;
        
        private ServicePermission servicePermissionField;
        
        [System.ComponentModel.DataAnnotations.Required()]
		[System.Runtime.Serialization.DataMember]
        public virtual Guid ServicePermissionID {
            get {
                return this.servicePermissionIDField;
            }
            set {
                this.servicePermissionIDField = value;
            }
        }
        
        [System.ComponentModel.DataAnnotations.Required()]
		[System.Runtime.Serialization.DataMember]
        public virtual Guid LicensingServiceID {
            get {
                return this.licensingServiceIDField;
            }
            set {
                this.licensingServiceIDField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
		[System.Runtime.Serialization.DataMember]
        public virtual ServicePermission ServicePermission {
            get {
                return this.servicePermissionField;
            }
            set {
                this.servicePermissionField = value;
            }
        }
    }
}
