namespace PelteDex.Core.TescoSecureEndpoint {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ListDeliverySlotsRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ListDeliverySlots", Namespace="http://www.techfortesco.com/", Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.ListDeliverySlotsRequestBody Body;
        
        public ListDeliverySlotsRequest() {
        }
        
        public ListDeliverySlotsRequest(PelteDex.Core.TescoSecureEndpoint.ListDeliverySlotsRequestBody Body) {
            this.Body = Body;
        }
	}
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.techfortesco.com/")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class ListDeliverySlotsRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.Session session;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public bool TrueIfThisWeekOnly;
        
        public ListDeliverySlotsRequestBody() {
        }
        
        public ListDeliverySlotsRequestBody(PelteDex.Core.TescoSecureEndpoint.Session session, bool TrueIfThisWeekOnly) {
            this.session = session;
            this.TrueIfThisWeekOnly = TrueIfThisWeekOnly;
        }
	}
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.techfortesco.com/")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class ListDeliverySlotsResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.ResponseStatus ListDeliverySlotsResult;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public PelteDex.Core.TescoSecureEndpoint.DeliverySlot[] deliverySlots;
        
        public ListDeliverySlotsResponseBody() {
        }
        
        public ListDeliverySlotsResponseBody(PelteDex.Core.TescoSecureEndpoint.ResponseStatus ListDeliverySlotsResult, PelteDex.Core.TescoSecureEndpoint.DeliverySlot[] deliverySlots) {
            this.ListDeliverySlotsResult = ListDeliverySlotsResult;
            this.deliverySlots = deliverySlots;
        }
	}
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ListFavouritesRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ListFavourites", Namespace="http://www.techfortesco.com/", Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.ListFavouritesRequestBody Body;
        
        public ListFavouritesRequest() {
        }
        
        public ListFavouritesRequest(PelteDex.Core.TescoSecureEndpoint.ListFavouritesRequestBody Body) {
            this.Body = Body;
        }
	}
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.techfortesco.com/")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class ListFavouritesRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.Session session;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public bool getExtendedInfo;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public int pageNumber;
        
        public ListFavouritesRequestBody() {
        }
        
        public ListFavouritesRequestBody(PelteDex.Core.TescoSecureEndpoint.Session session, bool getExtendedInfo, int pageNumber) {
            this.session = session;
            this.getExtendedInfo = getExtendedInfo;
            this.pageNumber = pageNumber;
        }
	}
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ListFavouritesResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ListFavouritesResponse", Namespace="http://www.techfortesco.com/", Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.ListFavouritesResponseBody Body;
        
        public ListFavouritesResponse() {
        }
        
        public ListFavouritesResponse(PelteDex.Core.TescoSecureEndpoint.ListFavouritesResponseBody Body) {
            this.Body = Body;
        }
	}
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.techfortesco.com/")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class ListFavouritesResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.ResponseStatus ListFavouritesResult;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public PelteDex.Core.TescoSecureEndpoint.Product[] products;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public int totalPageCount;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public int totalProductCount;
        
        public ListFavouritesResponseBody() {
        }
        
        public ListFavouritesResponseBody(PelteDex.Core.TescoSecureEndpoint.ResponseStatus ListFavouritesResult, PelteDex.Core.TescoSecureEndpoint.Product[] products, int totalPageCount, int totalProductCount) {
            this.ListFavouritesResult = ListFavouritesResult;
            this.products = products;
            this.totalPageCount = totalPageCount;
            this.totalProductCount = totalProductCount;
        }
	}
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class GetBasketRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetBasket", Namespace="http://www.techfortesco.com/", Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.GetBasketRequestBody Body;
        
        public GetBasketRequest() {
        }
        
        public GetBasketRequest(PelteDex.Core.TescoSecureEndpoint.GetBasketRequestBody Body) {
            this.Body = Body;
        }
	}
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.techfortesco.com/")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class GetBasketRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.Session session;
        
        public GetBasketRequestBody() {
        }
        
        public GetBasketRequestBody(PelteDex.Core.TescoSecureEndpoint.Session session) {
            this.session = session;
        }
	}
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.techfortesco.com/")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class GetBasketResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.ResponseStatus GetBasketResult;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public PelteDex.Core.TescoSecureEndpoint.Basket basket;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public bool inAmendOrderMode;
        
        public GetBasketResponseBody() {
        }
        
        public GetBasketResponseBody(PelteDex.Core.TescoSecureEndpoint.ResponseStatus GetBasketResult, PelteDex.Core.TescoSecureEndpoint.Basket basket, bool inAmendOrderMode) {
            this.GetBasketResult = GetBasketResult;
            this.basket = basket;
            this.inAmendOrderMode = inAmendOrderMode;
        }
	}
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ChangeBasketRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ChangeBasket", Namespace="http://www.techfortesco.com/", Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.ChangeBasketRequestBody Body;
        
        public ChangeBasketRequest() {
        }
        
        public ChangeBasketRequest(PelteDex.Core.TescoSecureEndpoint.ChangeBasketRequestBody Body) {
            this.Body = Body;
        }
	}
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.techfortesco.com/")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class ChangeBasketRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.Session session;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public PelteDex.Core.TescoSecureEndpoint.Product[] items;
        
        public ChangeBasketRequestBody() {
        }
        
        public ChangeBasketRequestBody(PelteDex.Core.TescoSecureEndpoint.Session session, PelteDex.Core.TescoSecureEndpoint.Product[] items) {
            this.session = session;
            this.items = items;
        }
	}
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.techfortesco.com/")]
    public class ChangeBasketResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.ResponseStatus ChangeBasketResult;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public PelteDex.Core.TescoSecureEndpoint.Basket basket;
        
        public ChangeBasketResponseBody() {
        }
        
        public ChangeBasketResponseBody(PelteDex.Core.TescoSecureEndpoint.ResponseStatus ChangeBasketResult, PelteDex.Core.TescoSecureEndpoint.Basket basket) {
            this.ChangeBasketResult = ChangeBasketResult;
            this.basket = basket;
        }
	}
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class GetProductRatingRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetProductRating", Namespace="http://www.techfortesco.com/", Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.GetProductRatingRequestBody Body;
        
        public GetProductRatingRequest() {
        }
        
        public GetProductRatingRequest(PelteDex.Core.TescoSecureEndpoint.GetProductRatingRequestBody Body) {
            this.Body = Body;
        }
	}
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.techfortesco.com/")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class GetProductRatingRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.Session session;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public PelteDex.Core.TescoSecureEndpoint.Product thisproduct;
        
        public GetProductRatingRequestBody() {
        }
        
        public GetProductRatingRequestBody(PelteDex.Core.TescoSecureEndpoint.Session session, PelteDex.Core.TescoSecureEndpoint.Product thisproduct) {
            this.session = session;
            this.thisproduct = thisproduct;
        }
	}
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.techfortesco.com/")]
    public class GetProductRatingResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.ResponseStatus GetProductRatingResult;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public PelteDex.Core.TescoSecureEndpoint.ProductRating productrating;
        
        public GetProductRatingResponseBody() {
        }
        
        public GetProductRatingResponseBody(PelteDex.Core.TescoSecureEndpoint.ResponseStatus GetProductRatingResult, PelteDex.Core.TescoSecureEndpoint.ProductRating productrating) {
            this.GetProductRatingResult = GetProductRatingResult;
            this.productrating = productrating;
        }
	}
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetMultipleProductRatingsRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetMultipleProductRatings", Namespace="http://www.techfortesco.com/", Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.GetMultipleProductRatingsRequestBody Body;
        
        public GetMultipleProductRatingsRequest() {
        }
        
        public GetMultipleProductRatingsRequest(PelteDex.Core.TescoSecureEndpoint.GetMultipleProductRatingsRequestBody Body) {
            this.Body = Body;
        }
	}
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.techfortesco.com/")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class GetMultipleProductRatingsRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.Session session;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string spaceDelimitedProductIDs;
        
        public GetMultipleProductRatingsRequestBody() {
        }
        
        public GetMultipleProductRatingsRequestBody(PelteDex.Core.TescoSecureEndpoint.Session session, string spaceDelimitedProductIDs) {
            this.session = session;
            this.spaceDelimitedProductIDs = spaceDelimitedProductIDs;
        }
	}
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.techfortesco.com/")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class GetMultipleProductRatingsResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.ResponseStatus GetMultipleProductRatingsResult;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string productRatingsInfo;
        
        public GetMultipleProductRatingsResponseBody() {
        }
        
        public GetMultipleProductRatingsResponseBody(PelteDex.Core.TescoSecureEndpoint.ResponseStatus GetMultipleProductRatingsResult, string productRatingsInfo) {
            this.GetMultipleProductRatingsResult = GetMultipleProductRatingsResult;
            this.productRatingsInfo = productRatingsInfo;
        }
	}
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class SetProductRatingRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetProductRating", Namespace="http://www.techfortesco.com/", Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.SetProductRatingRequestBody Body;
        
        public SetProductRatingRequest() {
        }
        
        public SetProductRatingRequest(PelteDex.Core.TescoSecureEndpoint.SetProductRatingRequestBody Body) {
            this.Body = Body;
        }
	}
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.techfortesco.com/")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class SetProductRatingRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.Session session;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public PelteDex.Core.TescoSecureEndpoint.Product product;
        
        public SetProductRatingRequestBody() {
        }
        
        public SetProductRatingRequestBody(PelteDex.Core.TescoSecureEndpoint.Session session, PelteDex.Core.TescoSecureEndpoint.Product product) {
            this.session = session;
            this.product = product;
        }
	}
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.techfortesco.com/")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class SetProductRatingResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.ResponseStatus SetProductRatingResult;
        
        public SetProductRatingResponseBody() {
        }
        
        public SetProductRatingResponseBody(PelteDex.Core.TescoSecureEndpoint.ResponseStatus SetProductRatingResult) {
            this.SetProductRatingResult = SetProductRatingResult;
        }
	}
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.techfortesco.com/")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class ChooseDeliverySlotRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.Session session;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public PelteDex.Core.TescoSecureEndpoint.DeliverySlot deliverySlot;
        
        public ChooseDeliverySlotRequestBody() {
        }
        
        public ChooseDeliverySlotRequestBody(PelteDex.Core.TescoSecureEndpoint.Session session, PelteDex.Core.TescoSecureEndpoint.DeliverySlot deliverySlot) {
            this.session = session;
            this.deliverySlot = deliverySlot;
        }
	}
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ChooseDeliverySlotResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ChooseDeliverySlotResponse", Namespace="http://www.techfortesco.com/", Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.ChooseDeliverySlotResponseBody Body;
        
        public ChooseDeliverySlotResponse() {
        }
        
        public ChooseDeliverySlotResponse(PelteDex.Core.TescoSecureEndpoint.ChooseDeliverySlotResponseBody Body) {
            this.Body = Body;
        }
	}
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class ListPendingOrdersResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ListPendingOrdersResponse", Namespace="http://www.techfortesco.com/", Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.ListPendingOrdersResponseBody Body;
        
        public ListPendingOrdersResponse() {
        }
        
        public ListPendingOrdersResponse(PelteDex.Core.TescoSecureEndpoint.ListPendingOrdersResponseBody Body) {
            this.Body = Body;
        }
	}
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.techfortesco.com/")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class ListPendingOrdersResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.ResponseStatus ListPendingOrdersResult;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public PelteDex.Core.TescoSecureEndpoint.PendingOrder[] pendingOrders;
        
        public ListPendingOrdersResponseBody() {
        }
        
        public ListPendingOrdersResponseBody(PelteDex.Core.TescoSecureEndpoint.ResponseStatus ListPendingOrdersResult, PelteDex.Core.TescoSecureEndpoint.PendingOrder[] pendingOrders) {
            this.ListPendingOrdersResult = ListPendingOrdersResult;
            this.pendingOrders = pendingOrders;
        }
	}
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://www.techfortesco.com/")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class AmendOrder_StartRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public PelteDex.Core.TescoSecureEndpoint.Session session;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string orderNumber;
        
        public AmendOrder_StartRequestBody() {
        }
        
        public AmendOrder_StartRequestBody(PelteDex.Core.TescoSecureEndpoint.Session session, string orderNumber) {
            this.session = session;
            this.orderNumber = orderNumber;
        }
	}
}
