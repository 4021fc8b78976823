// The module's own requests to the host (deliver a content, deliver a reference variant as a file,
// give a tag for the saved content, let the author pick a resource): no schema for them is in the
// project; this is the plainest message for them, named by symmetry with HostRequests/EditorResponses.
namespace IIENetModule.PIEEditorRequests {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.examvendor.example/certs/PIEMessageSchemas/EditorRequestsV2")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.examvendor.example/certs/PIEMessageSchemas/EditorRequestsV2", IsNullable=false)]
    public partial class EditorRequests {
        
        private object[] itemsField;
        
        private ItemsChoiceType[] itemsElementNameField;
        
        [System.Xml.Serialization.XmlElementAttribute("GetContent", typeof(TypeContent))]
        [System.Xml.Serialization.XmlElementAttribute("GetFile", typeof(TypeContent))]
        [System.Xml.Serialization.XmlElementAttribute("GetTag", typeof(TypeContent))]
        [System.Xml.Serialization.XmlElementAttribute("SelectReference", typeof(TypeSelectReference))]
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.examvendor.example/certs/PIEMessageSchemas/EditorRequestsV2", IncludeInSchema=false)]
    public enum ItemsChoiceType {
        
        GetContent,
        
        GetFile,
        
        GetTag,
        
        SelectReference,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.examvendor.example/certs/PIEMessageSchemas/EditorRequestsV2")]
    public partial class TypeContent {
        
        private string tagField;
        
        private string typeField;
        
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
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.examvendor.example/certs/PIEMessageSchemas/EditorRequestsV2")]
    public partial class TypeSelectReference {
        
        private string usageField;
        
        private string familyField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string usage {
            get {
                return this.usageField;
            }
            set {
                this.usageField = value;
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
    }
}
