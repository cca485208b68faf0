namespace PelteDex.Core.TescoSecureEndpoint {
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetServiceDateTimeResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetServiceDateTimeResponse", Namespace="http://www.techfortesco.com/", Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.GetServiceDateTimeResponseBody Body;

        public GetServiceDateTimeResponse() {}

        public GetServiceDateTimeResponse(PelteDex.Core.TescoSecureEndpoint.GetServiceDateTimeResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.techfortesco.com/")]
    public class GetServiceDateTimeResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string GetServiceDateTimeResult;

        public GetServiceDateTimeResponseBody() {}

        public GetServiceDateTimeResponseBody(string GetServiceDateTimeResult) {
            this.GetServiceDateTimeResult = GetServiceDateTimeResult;
        }
    }
}
