namespace PelteDex.Core.TescoSecureEndpoint {
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.techfortesco.com/")]
    public class ProductSearchResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.ResponseStatus ProductSearchResult;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public PelteDex.Core.TescoSecureEndpoint.Product[] products;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public int totalPageCount;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public int totalProductCount;

        public ProductSearchResponseBody() {}

        public ProductSearchResponseBody(PelteDex.Core.TescoSecureEndpoint.ResponseStatus ProductSearchResult, PelteDex.Core.TescoSecureEndpoint.Product[] products, int totalPageCount, int totalProductCount) {
            this.ProductSearchResult = ProductSearchResult;
            this.products = products;
            this.totalPageCount = totalPageCount;
            this.totalProductCount = totalProductCount;
        }
    }
}
