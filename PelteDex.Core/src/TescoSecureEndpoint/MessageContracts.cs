// Message contracts of the Tesco SOAP service that SOAPServiceSoap names and no generated file held,
// written in the form of the generated ones from their use.
#pragma warning disable 1591

namespace PelteDex.Core.TescoSecureEndpoint {

    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetServiceDateTimeRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetServiceDateTime", Namespace="http://www.techfortesco.com/", Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.GetServiceDateTimeRequestBody Body;

        public GetServiceDateTimeRequest() {}

        public GetServiceDateTimeRequest(PelteDex.Core.TescoSecureEndpoint.GetServiceDateTimeRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.techfortesco.com/")]
    public class GetServiceDateTimeRequestBody {

        public GetServiceDateTimeRequestBody() {}
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class LoginRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Login", Namespace="http://www.techfortesco.com/", Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.LoginRequestBody Body;

        public LoginRequest() {}

        public LoginRequest(PelteDex.Core.TescoSecureEndpoint.LoginRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.techfortesco.com/")]
    public class LoginRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string email;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string password;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string developerKey;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string applicationKey;

        public LoginRequestBody() {}

        public LoginRequestBody(string email, string password, string developerKey, string applicationKey) {
            this.email = email;
            this.password = password;
            this.developerKey = developerKey;
            this.applicationKey = applicationKey;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class LoginResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="LoginResponse", Namespace="http://www.techfortesco.com/", Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.LoginResponseBody Body;

        public LoginResponse() {}

        public LoginResponse(PelteDex.Core.TescoSecureEndpoint.LoginResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class LogEventResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="LogEventResponse", Namespace="http://www.techfortesco.com/", Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.LogEventResponseBody Body;

        public LogEventResponse() {}

        public LogEventResponse(PelteDex.Core.TescoSecureEndpoint.LogEventResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.techfortesco.com/")]
    public class LogEventResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.ResponseStatus LogEventResult;

        public LogEventResponseBody() {}

        public LogEventResponseBody(PelteDex.Core.TescoSecureEndpoint.ResponseStatus LogEventResult) {
            this.LogEventResult = LogEventResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetExtendedProductInfoRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetExtendedProductInfo", Namespace="http://www.techfortesco.com/", Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.GetExtendedProductInfoRequestBody Body;

        public GetExtendedProductInfoRequest() {}

        public GetExtendedProductInfoRequest(PelteDex.Core.TescoSecureEndpoint.GetExtendedProductInfoRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ProductSearchResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ProductSearchResponse", Namespace="http://www.techfortesco.com/", Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.ProductSearchResponseBody Body;

        public ProductSearchResponse() {}

        public ProductSearchResponse(PelteDex.Core.TescoSecureEndpoint.ProductSearchResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ListProductOffersResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ListProductOffersResponse", Namespace="http://www.techfortesco.com/", Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.ListProductOffersResponseBody Body;

        public ListProductOffersResponse() {}

        public ListProductOffersResponse(PelteDex.Core.TescoSecureEndpoint.ListProductOffersResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ListProductsByCategoryResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ListProductsByCategoryResponse", Namespace="http://www.techfortesco.com/", Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.ListProductsByCategoryResponseBody Body;

        public ListProductsByCategoryResponse() {}

        public ListProductsByCategoryResponse(PelteDex.Core.TescoSecureEndpoint.ListProductsByCategoryResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ListDeliverySlotsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ListDeliverySlotsResponse", Namespace="http://www.techfortesco.com/", Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.ListDeliverySlotsResponseBody Body;

        public ListDeliverySlotsResponse() {}

        public ListDeliverySlotsResponse(PelteDex.Core.TescoSecureEndpoint.ListDeliverySlotsResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetBasketResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetBasketResponse", Namespace="http://www.techfortesco.com/", Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.GetBasketResponseBody Body;

        public GetBasketResponse() {}

        public GetBasketResponse(PelteDex.Core.TescoSecureEndpoint.GetBasketResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ChangeBasketResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ChangeBasketResponse", Namespace="http://www.techfortesco.com/", Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.ChangeBasketResponseBody Body;

        public ChangeBasketResponse() {}

        public ChangeBasketResponse(PelteDex.Core.TescoSecureEndpoint.ChangeBasketResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetProductRatingResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetProductRatingResponse", Namespace="http://www.techfortesco.com/", Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.GetProductRatingResponseBody Body;

        public GetProductRatingResponse() {}

        public GetProductRatingResponse(PelteDex.Core.TescoSecureEndpoint.GetProductRatingResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetMultipleProductRatingsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetMultipleProductRatingsResponse", Namespace="http://www.techfortesco.com/", Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.GetMultipleProductRatingsResponseBody Body;

        public GetMultipleProductRatingsResponse() {}

        public GetMultipleProductRatingsResponse(PelteDex.Core.TescoSecureEndpoint.GetMultipleProductRatingsResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetProductRatingResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetProductRatingResponse", Namespace="http://www.techfortesco.com/", Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.SetProductRatingResponseBody Body;

        public SetProductRatingResponse() {}

        public SetProductRatingResponse(PelteDex.Core.TescoSecureEndpoint.SetProductRatingResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ChooseDeliverySlotRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ChooseDeliverySlot", Namespace="http://www.techfortesco.com/", Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.ChooseDeliverySlotRequestBody Body;

        public ChooseDeliverySlotRequest() {}

        public ChooseDeliverySlotRequest(PelteDex.Core.TescoSecureEndpoint.ChooseDeliverySlotRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.techfortesco.com/")]
    public class ChooseDeliverySlotResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.ResponseStatus ChooseDeliverySlotResult;

        public ChooseDeliverySlotResponseBody() {}

        public ChooseDeliverySlotResponseBody(PelteDex.Core.TescoSecureEndpoint.ResponseStatus ChooseDeliverySlotResult) {
            this.ChooseDeliverySlotResult = ChooseDeliverySlotResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ListPendingOrdersRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ListPendingOrders", Namespace="http://www.techfortesco.com/", Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.ListPendingOrdersRequestBody Body;

        public ListPendingOrdersRequest() {}

        public ListPendingOrdersRequest(PelteDex.Core.TescoSecureEndpoint.ListPendingOrdersRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.techfortesco.com/")]
    public class ListPendingOrdersRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.Session session;

        public ListPendingOrdersRequestBody() {}

        public ListPendingOrdersRequestBody(PelteDex.Core.TescoSecureEndpoint.Session session) {
            this.session = session;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class AmendOrder_StartRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="AmendOrder_Start", Namespace="http://www.techfortesco.com/", Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.AmendOrder_StartRequestBody Body;

        public AmendOrder_StartRequest() {}

        public AmendOrder_StartRequest(PelteDex.Core.TescoSecureEndpoint.AmendOrder_StartRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class AmendOrder_StartResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="AmendOrder_StartResponse", Namespace="http://www.techfortesco.com/", Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.AmendOrder_StartResponseBody Body;

        public AmendOrder_StartResponse() {}

        public AmendOrder_StartResponse(PelteDex.Core.TescoSecureEndpoint.AmendOrder_StartResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.techfortesco.com/")]
    public class AmendOrder_StartResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.ResponseStatus AmendOrder_StartResult;

        public AmendOrder_StartResponseBody() {}

        public AmendOrder_StartResponseBody(PelteDex.Core.TescoSecureEndpoint.ResponseStatus AmendOrder_StartResult) {
            this.AmendOrder_StartResult = AmendOrder_StartResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class AmendOrder_SaveRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="AmendOrder_Save", Namespace="http://www.techfortesco.com/", Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.AmendOrder_SaveRequestBody Body;

        public AmendOrder_SaveRequest() {}

        public AmendOrder_SaveRequest(PelteDex.Core.TescoSecureEndpoint.AmendOrder_SaveRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.techfortesco.com/")]
    public class AmendOrder_SaveRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.Session session;

        public AmendOrder_SaveRequestBody() {}

        public AmendOrder_SaveRequestBody(PelteDex.Core.TescoSecureEndpoint.Session session) {
            this.session = session;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class AmendOrder_SaveResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="AmendOrder_SaveResponse", Namespace="http://www.techfortesco.com/", Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.AmendOrder_SaveResponseBody Body;

        public AmendOrder_SaveResponse() {}

        public AmendOrder_SaveResponse(PelteDex.Core.TescoSecureEndpoint.AmendOrder_SaveResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.techfortesco.com/")]
    public class AmendOrder_SaveResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.ResponseStatus AmendOrder_SaveResult;

        public AmendOrder_SaveResponseBody() {}

        public AmendOrder_SaveResponseBody(PelteDex.Core.TescoSecureEndpoint.ResponseStatus AmendOrder_SaveResult) {
            this.AmendOrder_SaveResult = AmendOrder_SaveResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class AmendOrder_CancelRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="AmendOrder_Cancel", Namespace="http://www.techfortesco.com/", Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.AmendOrder_CancelRequestBody Body;

        public AmendOrder_CancelRequest() {}

        public AmendOrder_CancelRequest(PelteDex.Core.TescoSecureEndpoint.AmendOrder_CancelRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.techfortesco.com/")]
    public class AmendOrder_CancelRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.Session session;

        public AmendOrder_CancelRequestBody() {}

        public AmendOrder_CancelRequestBody(PelteDex.Core.TescoSecureEndpoint.Session session) {
            this.session = session;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class AmendOrder_CancelResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="AmendOrder_CancelResponse", Namespace="http://www.techfortesco.com/", Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.AmendOrder_CancelResponseBody Body;

        public AmendOrder_CancelResponse() {}

        public AmendOrder_CancelResponse(PelteDex.Core.TescoSecureEndpoint.AmendOrder_CancelResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.techfortesco.com/")]
    public class AmendOrder_CancelResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.ResponseStatus AmendOrder_CancelResult;

        public AmendOrder_CancelResponseBody() {}

        public AmendOrder_CancelResponseBody(PelteDex.Core.TescoSecureEndpoint.ResponseStatus AmendOrder_CancelResult) {
            this.AmendOrder_CancelResult = AmendOrder_CancelResult;
        }
    }
}

#pragma warning restore 1591
