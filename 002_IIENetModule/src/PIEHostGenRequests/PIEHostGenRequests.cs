namespace IIENetModule.PIEHostGenRequests {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.examvendor.example/certs/PIEMessageSchemas/HostGenRequestsV1")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.examvendor.example/certs/PIEMessageSchemas/HostGenRequestsV1", IsNullable=false)]
    public partial class HostRequests {
    }
}
