namespace PelteDex.Core.TescoSecureEndpoint {
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.techfortesco.com/")]
    public class ListProductOffersResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.ResponseStatus ListProductOffersResult;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public PelteDex.Core.TescoSecureEndpoint.Product[] alloffers;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public int totalPageCount;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public int totalProductCount;

        public ListProductOffersResponseBody() {}

        public ListProductOffersResponseBody(PelteDex.Core.TescoSecureEndpoint.ResponseStatus ListProductOffersResult, PelteDex.Core.TescoSecureEndpoint.Product[] alloffers, int totalPageCount, int totalProductCount) {
            this.ListProductOffersResult = ListProductOffersResult;
            this.alloffers = alloffers;
            this.totalPageCount = totalPageCount;
            this.totalProductCount = totalProductCount;
        }
    }
}
