/*
 * Holds one error log entry as a flat record. It carries two timestamps, a severity, a code, title
 * and instance, optional component, transaction, identity and session Guids, host and client
 * details, and a link to an ExtendLogError with longer text. The constructor seeds both
 * timestamps; otherwise each property just reads or writes its field. Required and MaxLength
 * constraints apply only when a DataAnnotations validator checks the object. Serialization binds
 * the type to the XML namespace in its attributes.
 */
namespace LanvoDor.Diagnostic.Tracking.Schema.Business {
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.lanvodor.example/tracking/trackingdomainmodelbusiness_004.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://schemas.lanvodor.example/tracking/trackingdomainmodelbusiness_004.xsd", IsNullable=false)]
    [System.Runtime.Serialization.DataContractAttribute(Name="LogError", Namespace="http://schemas.lanvodor.example/tracking/trackingdomainmodelbusiness_004.xsd")]
    public class LogError {
        
        private long idField;
        
        private System.DateTime timestampField;
        
        private System.DateTime logTimeField;
        
        private int severityField;
        
        private string codeField;
        
        private string titleField;
        
        private string instanceField;
        
        /// <summary>
        /// Optional Guid keys are held as Nullable&lt;Guid&gt;, so an unset key is null rather than
        /// Guid.Empty.
        /// </summary>
        private System.Nullable<System.Guid> componentIDField;
        
        private System.Nullable<System.Guid> transactionKeyField;
        
        private string hostField;
        
        private System.Nullable<System.Guid> currentIdentityField;
        
        private string clientIpField;
        
        private string hostNameField;
        
        private System.Nullable<System.Guid> sessionGuidField;
        
        /// <summary>
        /// The key of the linked ExtendLogError is stored separately from extendLogErrorField.
        /// Neither is updated when the other changes, so callers must keep both consistent.
        /// </summary>
        private long extendLogErrorIDField;
        
        private ExtendLogError extendLogErrorField;
        
        /// <summary>
        /// Both timestamps begin at the same fixed tick count instead of default(DateTime). They
        /// keep that value until a caller assigns new ones, since the class itself never changes
        /// them again.
        /// </summary>
        public LogError() {
            this.timestampField = new System.DateTime(599266080000000000L);
            this.logTimeField = new System.DateTime(599266080000000000L);
        }
        
        /// <summary>
        /// Required cannot fail on a long, so an ID of 0 still validates.
        /// </summary>
        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public virtual long ID {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        /// <summary>
        /// The class keeps Timestamp and LogTime apart and never compares or syncs them.
        /// </summary>
        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public virtual System.DateTime Timestamp {
            get {
                return this.timestampField;
            }
            set {
                this.timestampField = value;
            }
        }
        
        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public virtual System.DateTime LogTime {
            get {
                return this.logTimeField;
            }
            set {
                this.logTimeField = value;
            }
        }
        
        /// <summary>
        /// Severity accepts any int, including negative values, because no range check exists and
        /// Required always passes for an int.
        /// </summary>
        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public virtual int Severity {
            get {
                return this.severityField;
            }
            set {
                this.severityField = value;
            }
        }
        
        /// <summary>
        /// Required fails on null, empty or whitespace-only strings, and MaxLength allows up to 450
        /// characters. For example, 450 passes and 451 fails.
        /// </summary>
        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(450)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public virtual string Code {
            get {
                return this.codeField;
            }
            set {
                this.codeField = value;
            }
        }
        
        /// <summary>
        /// The same Required rule applies with a 256-character limit. Instance uses the same limit.
        /// </summary>
        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(256)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public virtual string Title {
            get {
                return this.titleField;
            }
            set {
                this.titleField = value;
            }
        }
        
        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(256)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public virtual string Instance {
            get {
                return this.instanceField;
            }
            set {
                this.instanceField = value;
            }
        }
        
        /// <summary>
        /// With IsNullable=true, a null ComponentID appears in XML as an xsi:nil element rather
        /// than being dropped.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public virtual System.Nullable<System.Guid> ComponentID {
            get {
                return this.componentIDField;
            }
            set {
                this.componentIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public virtual System.Nullable<System.Guid> TransactionKey {
            get {
                return this.transactionKeyField;
            }
            set {
                this.transactionKeyField = value;
            }
        }
        
        /// <summary>
        /// During validation, values longer than 15 characters fail, so a 16-character host does
        /// not pass. The setter stores anything it is given.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(15)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public virtual string Host {
            get {
                return this.hostField;
            }
            set {
                this.hostField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public virtual System.Nullable<System.Guid> CurrentIdentity {
            get {
                return this.currentIdentityField;
            }
            set {
                this.currentIdentityField = value;
            }
        }
        
        /// <summary>
        /// ClientIp is optional, with the same 15-character validation limit as Host. Null is
        /// allowed.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(15)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public virtual string ClientIp {
            get {
                return this.clientIpField;
            }
            set {
                this.clientIpField = value;
            }
        }
        
        /// <summary>
        /// HostName is optional, with a limit of 256 characters when validated.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(256)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public virtual string HostName {
            get {
                return this.hostNameField;
            }
            set {
                this.hostNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public virtual System.Nullable<System.Guid> SessionGuid {
            get {
                return this.sessionGuidField;
            }
            set {
                this.sessionGuidField = value;
            }
        }
        
        /// <summary>
        /// Required always passes for a long, so ExtendLogErrorID can be 0 even when ExtendLogError
        /// is null.
        /// </summary>
        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public virtual long ExtendLogErrorID {
            get {
                return this.extendLogErrorIDField;
            }
            set {
                this.extendLogErrorIDField = value;
            }
        }
        
        /// <summary>
        /// May be null. When it is set, the full ExtendLogError object is serialized inline, and
        /// ExtendLogErrorID is not updated to match it.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public virtual ExtendLogError ExtendLogError {
            get {
                return this.extendLogErrorField;
            }
            set {
                this.extendLogErrorField = value;
            }
        }
    }
}
