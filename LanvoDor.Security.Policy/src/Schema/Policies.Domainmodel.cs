namespace LanvoDor.Security.Policy.Schema {
    using System.Xml.Serialization;
    using System.Collections.Generic;
    using LanvoDor.Common.Base.Schema;
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;
    
    
    /// <summary>
    /// Serialized both by XmlSerializer and as a data contract. Stored policy files must put their
    /// elements in this XML namespace, or the elements are not read into this type.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.policynode.example/security/policy/policiesdomainmodel_003.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://schemas.policynode.example/security/policy/policiesdomainmodel_003.xsd", IsNullable=false)]
    [DataContract(Name="Policy", Namespace="http://schemas.policynode.example/security/policy/policiesdomainmodel_003.xsd")]
    public class Policy : CatalogEntity {
        /// <summary>
        /// As a public field this is written by XmlSerializer as well as by the data contract.
        /// </summary>
        [DataMember]
        public List<Policy> PoliciesList;
        
        private int categoryIDField;
        
        private string versionField;
        
        private int policyTypeIDField;
        
        private int expressionTypeIDField;
        
        private string expressionField;
        
        private System.Nullable<bool> executeAllField;
        
        private System.Nullable<bool> executeParalellField;

        /// <summary>
        /// Version starts at "2.0.0". XmlSerializer calls this constructor first, so a document
        /// without a Version element keeps that value.
        /// </summary>
        public Policy() {
            this.versionField = "2.0.0";
        }

        /// <summary>
        /// Required is always satisfied on an int, since 0 counts as a value. ConvertFromFile
        /// rejects a CategoryID of 0 separately.
        /// </summary>
        [Required]
        [DataMember]
        public int CategoryID {
            get {
                return this.categoryIDField;
            }
            set {
                this.categoryIDField = value;
            }
        }

        /// <summary>
        /// MaxLength(8) applies only when DataAnnotations validation runs; the setter accepts any
        /// length. "2.0.0" is 5 characters.
        /// </summary>
        [Required]
        [MaxLength(8)]
        [DataMember]
        public string Version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }

        [Required]
        [DataMember]
        public int PolicyTypeID {
            get {
                return this.policyTypeIDField;
            }
            set {
                this.policyTypeIDField = value;
            }
        }

        [Required]
        [DataMember]
        public int ExpressionTypeID {
            get {
                return this.expressionTypeIDField;
            }
            set {
                this.expressionTypeIDField = value;
            }
        }

        /// <summary>
        /// IsNullable=true writes a null Expression as an element marked xsi:nil instead of leaving
        /// it out.
        /// </summary>
        [XmlElement(IsNullable=true)]
        [DataMember]
        public string Expression {
            get {
                return this.expressionField;
            }
            set {
                this.expressionField = value;
            }
        }

        /// <summary>
        /// Null means the document left the flag unset, which is distinct from false.
        /// </summary>
        [DataMember]
        public System.Nullable<bool> ExecuteAll {
            get {
                return this.executeAllField;
            }
            set {
                this.executeAllField = value;
            }
        }

        [DataMember]
        public System.Nullable<bool> ExecuteParalell {
            get {
                return this.executeParalellField;
            }
            set {
                this.executeParalellField = value;
            }
        }
    }
}
