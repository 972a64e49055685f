namespace LanvoDor.Security.Permission.Schema {
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using LanvoDor.Common.Base.Schema;
    
    
    [Serializable()]
    [DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.lanvodor.com/security/permission/permissionsdomainmodel_005.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://schemas.lanvodor.com/security/permission/permissionsdomainmodel_005.xsd", IsNullable=false)]
	[System.Runtime.Serialization.DataContract(Name = "StatusTypeStatus", Namespace = "http://schemas.lanvodor.com/security/permission/permissionsdomainmodel_005.xsd")]
    public class StatusTypeStatus
        : LanvoDor.Common.Base.Schema.SchemaEntity {
        private int idField;
        
        private int statusIDField;
        
        private Status statusField;
        
        private int statusTypeIDField;
        
        private StatusType statusTypeField;
        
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
        
        [System.ComponentModel.DataAnnotations.Required()]
		[System.Runtime.Serialization.DataMember]
        public virtual int StatusTypeID {
            get {
                return this.statusTypeIDField;
            }
            set {
                this.statusTypeIDField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
		[System.Runtime.Serialization.DataMember]
        public virtual StatusType StatusType {
            get {
                return this.statusTypeField;
            }
            set {
                this.statusTypeField = value;
            }
        }
    }
}
