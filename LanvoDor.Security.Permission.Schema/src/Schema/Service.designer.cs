namespace LanvoDor.Security.Permission.Schema {
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using LanvoDor.Common.Base.Schema;
    
    
    [Serializable()]
    [DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.lanvodor.com/security/permission/permissionsdomainmodel_005.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://schemas.lanvodor.com/security/permission/permissionsdomainmodel_005.xsd", IsNullable=false)]
	[System.Runtime.Serialization.DataContract(Name = "Service", Namespace = "http://schemas.lanvodor.com/security/permission/permissionsdomainmodel_005.xsd")]
    public class Service
        : LanvoDor.Common.Base.Schema.CatalogEntity {
        
        private string versionField;
        
        public Service() {
            this.versionField = "1.0.0";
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
    }
}
