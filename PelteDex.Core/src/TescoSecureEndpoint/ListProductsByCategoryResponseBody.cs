namespace PelteDex.Core.TescoSecureEndpoint {
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.techfortesco.com/")]
    public class ListProductsByCategoryResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.ResponseStatus ListProductsByCategoryResult;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public PelteDex.Core.TescoSecureEndpoint.Product[] products;

        public ListProductsByCategoryResponseBody() {}

        public ListProductsByCategoryResponseBody(PelteDex.Core.TescoSecureEndpoint.ResponseStatus ListProductsByCategoryResult, PelteDex.Core.TescoSecureEndpoint.Product[] products) {
            this.ListProductsByCategoryResult = ListProductsByCategoryResult;
            this.products = products;
        }
    }
}
