namespace PelteDex.Core.TescoSecureEndpoint {
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ProductSearchRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ProductSearch", Namespace="http://www.techfortesco.com/", Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.ProductSearchRequestBody Body;

        public ProductSearchRequest() {}

        public ProductSearchRequest(PelteDex.Core.TescoSecureEndpoint.ProductSearchRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.techfortesco.com/")]
    public class ProductSearchRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.Session session;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string searchString;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public bool getExtendedInfo;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public int pageNumber;

        public ProductSearchRequestBody() {}

        public ProductSearchRequestBody(PelteDex.Core.TescoSecureEndpoint.Session session, string searchString, bool getExtendedInfo, int pageNumber) {
            this.session = session;
            this.searchString = searchString;
            this.getExtendedInfo = getExtendedInfo;
            this.pageNumber = pageNumber;
        }
    }
}
