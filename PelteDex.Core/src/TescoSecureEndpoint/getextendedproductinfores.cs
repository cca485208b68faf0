namespace PelteDex.Core.TescoSecureEndpoint {
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetExtendedProductInfoResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetExtendedProductInfoResponse", Namespace="http://www.techfortesco.com/", Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.GetExtendedProductInfoResponseBody Body;

        public GetExtendedProductInfoResponse() {}

        public GetExtendedProductInfoResponse(PelteDex.Core.TescoSecureEndpoint.GetExtendedProductInfoResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.techfortesco.com/")]
    public class GetExtendedProductInfoResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.ResponseStatus GetExtendedProductInfoResult;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public PelteDex.Core.TescoSecureEndpoint.Product[] extendedProducts;

        public GetExtendedProductInfoResponseBody() {}

        public GetExtendedProductInfoResponseBody(PelteDex.Core.TescoSecureEndpoint.ResponseStatus GetExtendedProductInfoResult, PelteDex.Core.TescoSecureEndpoint.Product[] extendedProducts) {
            this.GetExtendedProductInfoResult = GetExtendedProductInfoResult;
            this.extendedProducts = extendedProducts;
        }
    }
}
