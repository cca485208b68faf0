namespace PelteDex.Core.TescoSecureEndpoint {
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ListProductsByCategoryRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ListProductsByCategory", Namespace="http://www.techfortesco.com/", Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.ListProductsByCategoryRequestBody Body;

        public ListProductsByCategoryRequest() {}

        public ListProductsByCategoryRequest(PelteDex.Core.TescoSecureEndpoint.ListProductsByCategoryRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.techfortesco.com/")]
    public class ListProductsByCategoryRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.Session session;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public PelteDex.Core.TescoSecureEndpoint.Category shelf;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public bool getExtendedInfo;

        public ListProductsByCategoryRequestBody() {}

        public ListProductsByCategoryRequestBody(PelteDex.Core.TescoSecureEndpoint.Session session, PelteDex.Core.TescoSecureEndpoint.Category shelf, bool getExtendedInfo) {
            this.session = session;
            this.shelf = shelf;
            this.getExtendedInfo = getExtendedInfo;
        }
    }
}
