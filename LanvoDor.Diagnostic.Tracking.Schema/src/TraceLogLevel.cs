/*
 * Pairs a numeric key with a required log level name limited to 450 characters. The class is a
 * plain holder whose properties read and write their fields. It serializes under the XML namespace
 * in its attributes.
 */
namespace LanvoDor.Diagnostic.Tracking.Schema {
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.lanvodor.example/tracking/trackingdomainmodel_004.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://schemas.lanvodor.example/tracking/trackingdomainmodel_004.xsd", IsNullable=false)]
    [System.Runtime.Serialization.DataContractAttribute(Name="TraceLogLevel", Namespace="http://schemas.lanvodor.example/tracking/trackingdomainmodel_004.xsd")]
    public class TraceLogLevel {
        
        /// <summary>
        /// [Serializable] serialization stores this private field. The data-contract serializer
        /// uses the ID property instead.
        /// </summary>
        private long idField;
        
        private string logLevelField;
        
        /// <summary>
        /// Required cannot fail on a long, so an ID of 0 is still valid.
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
        /// When validated, LogLevel must be non-null and not empty or whitespace-only, with at most
        /// 450 characters. The setter checks none of this.
        /// </summary>
        [System.ComponentModel.DataAnnotations.RequiredAttribute()]
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(450)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public virtual string LogLevel {
            get {
                return this.logLevelField;
            }
            set {
                this.logLevelField = value;
            }
        }
    }
}
