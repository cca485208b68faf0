namespace PelteDex.Core.TescoSecureEndpoint {
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ListProductOffersRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ListProductOffers", Namespace="http://www.techfortesco.com/", Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.ListProductOffersRequestBody Body;

        public ListProductOffersRequest() {}

        public ListProductOffersRequest(PelteDex.Core.TescoSecureEndpoint.ListProductOffersRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.techfortesco.com/")]
    public class ListProductOffersRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.Session session;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public bool getExtendedInfo;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public int pageNumber;

        public ListProductOffersRequestBody() {}

        public ListProductOffersRequestBody(PelteDex.Core.TescoSecureEndpoint.Session session, bool getExtendedInfo, int pageNumber) {
            this.session = session;
            this.getExtendedInfo = getExtendedInfo;
            this.pageNumber = pageNumber;
        }
    }
}
