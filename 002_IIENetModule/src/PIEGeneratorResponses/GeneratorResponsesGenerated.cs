namespace IIENetModule.PIEGeneratorResponses {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.examvendor.example/certs/PIEMessageSchemas/GeneratorResponsesV1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class TypeError {
        
        private string nameField;
        
        private string usermessageField;
        
        private TypeErrorSeverity severityField;
        
        private string valueField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string usermessage {
            get {
                return this.usermessageField;
            }
            set {
                this.usermessageField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public TypeErrorSeverity severity {
            get {
                return this.severityField;
            }
            set {
                this.severityField = value;
            }
        }
        
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.examvendor.example/certs/PIEMessageSchemas/GeneratorResponsesV1")]
    public enum TypeErrorSeverity {
        
        error,
        
        warning,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.examvendor.example/certs/PIEMessageSchemas/GeneratorResponsesV1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class TypeResponseGenerated {
        
        private TypeFileref[] itemsField;
        
        [System.Xml.Serialization.XmlElementAttribute("Fileref")]
        public TypeFileref[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
    }
}
