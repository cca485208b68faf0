namespace PelteDex.Core.TescoSecureEndpoint {
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ListProductCategoriesResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ListProductCategoriesResponse", Namespace="http://www.techfortesco.com/", Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.ListProductCategoriesResponseBody Body;

        public ListProductCategoriesResponse() {}

        public ListProductCategoriesResponse(PelteDex.Core.TescoSecureEndpoint.ListProductCategoriesResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.techfortesco.com/")]
    public class ListProductCategoriesResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.ResponseStatus ListProductCategoriesResult;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public PelteDex.Core.TescoSecureEndpoint.Category[] categories;

        public ListProductCategoriesResponseBody() {}

        public ListProductCategoriesResponseBody(PelteDex.Core.TescoSecureEndpoint.ResponseStatus ListProductCategoriesResult, PelteDex.Core.TescoSecureEndpoint.Category[] categories) {
            this.ListProductCategoriesResult = ListProductCategoriesResult;
            this.categories = categories;
        }
    }
}
