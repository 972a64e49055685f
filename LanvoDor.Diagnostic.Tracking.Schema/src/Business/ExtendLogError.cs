/*
 * Stores the extended text of an error log record: a numeric key plus two text fields with no
 * practical size limit, which LogError in this namespace points to through ExtendLogError and
 * ExtendLogErrorID. The class has no behaviour. Each property reads or writes its own private
 * field. Both XML and data-contract serialization bind it to the XML namespace declared in its
 * attributes, and payloads in any other namespace will not map onto it.
 */
namespace LanvoDor.Diagnostic.Tracking.Schema.Business {
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.lanvodor.example/tracking/trackingdomainmodelbusiness_004.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://schemas.lanvodor.example/tracking/trackingdomainmodelbusiness_004.xsd", IsNullable=false)]
    [System.Runtime.Serialization.DataContractAttribute(Name="ExtendLogError", Namespace="http://schemas.lanvodor.example/tracking/trackingdomainmodelbusiness_004.xsd")]
    public class ExtendLogError {
        
        /// <summary>
        /// [Serializable] serialization stores this private field, while the data-contract
        /// serializer uses the ID property marked [DataMember].
        /// </summary>
        private long idField;
        
        private string messageField;
        
        private string extendedObjectField;
        
        /// <summary>
        /// Required never fails on a value type, so an unset ID of 0 is still valid.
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
        /// MaxLength(int.MaxValue) imposes no practical limit. A null Message is serialized as an
        /// xsi:nil element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(2147483647)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public virtual string Message {
            get {
                return this.messageField;
            }
            set {
                this.messageField = value;
            }
        }
        
        /// <summary>
        /// The setter stores the string as given. Validation attributes take effect only when a
        /// validator is run.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(2147483647)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public virtual string ExtendedObject {
            get {
                return this.extendedObjectField;
            }
            set {
                this.extendedObjectField = value;
            }
        }
    }
}
