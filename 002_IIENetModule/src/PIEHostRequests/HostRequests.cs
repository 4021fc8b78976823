namespace IIENetModule.PIEHostRequests {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.examvendor.example/certs/PIEMessageSchemas/HostRequestsV2")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.examvendor.example/certs/PIEMessageSchemas/HostRequestsV2", IsNullable=false)]
    public partial class HostRequests {
        
        private object[] itemsField;
        
        private ItemsChoiceType[] itemsElementNameField;
        
        [System.Xml.Serialization.XmlElementAttribute("AddReference", typeof(TypeCommandReferences))]
        [System.Xml.Serialization.XmlElementAttribute("Create", typeof(TypeCommandContents))]
        [System.Xml.Serialization.XmlElementAttribute("GetBoolean", typeof(TypeRequestValue))]
        [System.Xml.Serialization.XmlElementAttribute("GetNumber", typeof(TypeRequestValue))]
        [System.Xml.Serialization.XmlElementAttribute("GetString", typeof(TypeRequestValue))]
        [System.Xml.Serialization.XmlElementAttribute("Load", typeof(TypeCommandContents))]
        [System.Xml.Serialization.XmlElementAttribute("Save", typeof(TypeCommandSimple))]
        [System.Xml.Serialization.XmlElementAttribute("SetBoolean", typeof(TypePassBooleanValue))]
        [System.Xml.Serialization.XmlElementAttribute("SetNumber", typeof(TypePassNumberValue))]
        [System.Xml.Serialization.XmlElementAttribute("SetString", typeof(TypePassStringValue))]
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemsElementName")]
        public object[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ItemsElementName")]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ItemsChoiceType[] ItemsElementName {
            get {
                return this.itemsElementNameField;
            }
            set {
                this.itemsElementNameField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.examvendor.example/certs/PIEMessageSchemas/HostRequestsV2", IncludeInSchema=false)]
    public enum ItemsChoiceType {
        
        AddReference,
        
        Create,
        
        GetBoolean,
        
        GetNumber,
        
        GetString,
        
        Load,
        
        Save,
        
        SetBoolean,
        
        SetNumber,
        
        SetString,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.examvendor.example/certs/PIEMessageSchemas/HostRequestsV2")]
    public partial class TypeCommandReferences {
        
        private TypeReference[] referencesField;
        
        private string usageField;
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Reference", IsNullable=false)]
        public TypeReference[] References {
            get {
                return this.referencesField;
            }
            set {
                this.referencesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string usage {
            get {
                return this.usageField;
            }
            set {
                this.usageField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.examvendor.example/certs/PIEMessageSchemas/HostRequestsV2")]
    public partial class TypeReference {
        
        private TypeContent[] itemsField;
        
        private string familyField;
        
        private string tagField;
        
        [System.Xml.Serialization.XmlElementAttribute("Content")]
        public TypeContent[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string family {
            get {
                return this.familyField;
            }
            set {
                this.familyField = value;
            }
        }
        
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
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.examvendor.example/certs/PIEMessageSchemas/HostRequestsV2")]
    public partial class TypePassNumberValue {
        
        private string nameField;
        
        private double valueField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlTextAttribute()]
        public double Value {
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
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.examvendor.example/certs/PIEMessageSchemas/HostRequestsV2")]
    public partial class TypePassStringValue {
        
        private string nameField;
        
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
}
