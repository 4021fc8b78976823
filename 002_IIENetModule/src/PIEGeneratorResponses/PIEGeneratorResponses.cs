namespace IIENetModule.PIEGeneratorResponses {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.examvendor.example/certs/PIEMessageSchemas/GeneratorResponsesV1")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.examvendor.example/certs/PIEMessageSchemas/GeneratorResponsesV1", IsNullable=false)]
    public partial class GeneratorResponses {
        
        private object itemField;
        
        [System.Xml.Serialization.XmlElementAttribute("Error", typeof(TypeError))]
        [System.Xml.Serialization.XmlElementAttribute("Generated", typeof(TypeResponseGenerated))]
        public object Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.examvendor.example/certs/PIEMessageSchemas/GeneratorResponsesV1")]
    public partial class TypeFileref {
        
        private string tagField;
        
        private string filerefField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string tag {
            get {
                return this.tagField;
            }
            set {
                this.tagField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string fileref {
            get {
                return this.filerefField;
            }
            set {
                this.filerefField = value;
            }
        }
    }
}
