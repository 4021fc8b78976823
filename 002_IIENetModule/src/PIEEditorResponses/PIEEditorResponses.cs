namespace IIENetModule.PIEEditorResponses {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.examvendor.example/certs/PIEMessageSchemas/EditorResponsesV2")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.examvendor.example/certs/PIEMessageSchemas/EditorResponsesV2", IsNullable=false)]
    public partial class EditorResponses {
        
        private object[] itemsField;
        
        [System.Xml.Serialization.XmlElementAttribute("SaveData", typeof(TypeResponseSave))]
        [System.Xml.Serialization.XmlElementAttribute("ReturnedString", typeof(TypePassStringValue))]
        [System.Xml.Serialization.XmlElementAttribute("Success", typeof(TypeSuccess))]
        [System.Xml.Serialization.XmlElementAttribute("Error", typeof(TypeError))]
        [System.Xml.Serialization.XmlElementAttribute("ReturnedBoolean", typeof(TypePassBooleanValue))]
        [System.Xml.Serialization.XmlElementAttribute("ReturnedNumber", typeof(TypePassNumberValue))]
        public object[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.examvendor.example/certs/PIEMessageSchemas/EditorResponsesV2")]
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.examvendor.example/certs/PIEMessageSchemas/EditorResponsesV2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class TypeReference {
        
        private string tagField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string tag {
            get {
                return this.tagField;
            }
            set {
                this.tagField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.examvendor.example/certs/PIEMessageSchemas/EditorResponsesV2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class TypeSaveContent {
        
        private string tagField;
        
        private string typeField;
        
        private string filepathField;
        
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
        public string type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string filepath {
            get {
                return this.filepathField;
            }
            set {
                this.filepathField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.examvendor.example/certs/PIEMessageSchemas/EditorResponsesV2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class TypeResponseSave {
        
        private object[] contentsField;
        
        [System.Xml.Serialization.XmlArrayItemAttribute("RetainedContent", typeof(TypeRetainedContent), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Content", typeof(TypeSaveContent), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Reference", typeof(TypeReference), IsNullable=false)]
        public object[] Contents {
            get {
                return this.contentsField;
            }
            set {
                this.contentsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.examvendor.example/certs/PIEMessageSchemas/EditorResponsesV2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class TypeSuccess {
    }
}
