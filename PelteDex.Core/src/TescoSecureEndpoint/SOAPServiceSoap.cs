#pragma warning disable 1591

namespace PelteDex.Core.TescoSecureEndpoint {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.techfortesco.com/", ConfigurationName="TescoSecureEndpoint.SOAPServiceSoap")]
    public interface SOAPServiceSoap {
        
        // CODEGEN: Generating message contract since operation GetServiceDateTime is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.techfortesco.com/GetServiceDateTime", ReplyAction="*")]
        GetServiceDateTimeResponse GetServiceDateTime(GetServiceDateTimeRequest request);
        
        // CODEGEN: Generating message contract since operation Login is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.techfortesco.com/Login", ReplyAction="*")]
        LoginResponse Login(LoginRequest request);
        
        // CODEGEN: Generating message contract since operation LogEvent is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.techfortesco.com/LogEvent", ReplyAction="*")]
        LogEventResponse LogEvent(LogEventRequest request);
        
        // CODEGEN: Generating message contract since operation GetExtendedProductInfo is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.techfortesco.com/GetExtendedProductInfo", ReplyAction="*")]
        GetExtendedProductInfoResponse GetExtendedProductInfo(GetExtendedProductInfoRequest request);
        
        // CODEGEN: Generating message contract since operation ProductSearch is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.techfortesco.com/ProductSearch", ReplyAction="*")]
        ProductSearchResponse ProductSearch(ProductSearchRequest request);
        
        // CODEGEN: Generating message contract since operation ListProductOffers is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.techfortesco.com/ListProductOffers", ReplyAction="*")]
        ListProductOffersResponse ListProductOffers(ListProductOffersRequest request);
        
        // CODEGEN: Generating message contract since operation ListProductCategories is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.techfortesco.com/ListProductCategories", ReplyAction="*")]
        ListProductCategoriesResponse ListProductCategories(ListProductCategoriesRequest request);
        
        // CODEGEN: Generating message contract since operation ListProductsByCategory is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.techfortesco.com/ListProductsByCategory", ReplyAction="*")]
        ListProductsByCategoryResponse ListProductsByCategory(ListProductsByCategoryRequest request);
        
        // CODEGEN: Generating message contract since operation ListDeliverySlots is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.techfortesco.com/ListDeliverySlots", ReplyAction="*")]
        ListDeliverySlotsResponse ListDeliverySlots(ListDeliverySlotsRequest request);
        
        // CODEGEN: Generating message contract since operation ListFavourites is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.techfortesco.com/ListFavourites", ReplyAction="*")]
        ListFavouritesResponse ListFavourites(ListFavouritesRequest request);
        
        // CODEGEN: Generating message contract since operation GetBasket is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.techfortesco.com/GetBasket", ReplyAction="*")]
        GetBasketResponse GetBasket(GetBasketRequest request);
        
        // CODEGEN: Generating message contract since operation ChangeBasket is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.techfortesco.com/ChangeBasket", ReplyAction="*")]
        ChangeBasketResponse ChangeBasket(ChangeBasketRequest request);
        
        // CODEGEN: Generating message contract since operation GetProductRating is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.techfortesco.com/GetProductRating", ReplyAction="*")]
        GetProductRatingResponse GetProductRating(GetProductRatingRequest request);
        
        // CODEGEN: Generating message contract since operation GetMultipleProductRatings is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.techfortesco.com/GetMultipleProductRatings", ReplyAction="*")]
        GetMultipleProductRatingsResponse GetMultipleProductRatings(GetMultipleProductRatingsRequest request);
        
        // CODEGEN: Generating message contract since operation SetProductRating is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.techfortesco.com/SetProductRating", ReplyAction="*")]
        SetProductRatingResponse SetProductRating(SetProductRatingRequest request);
        
        // CODEGEN: Generating message contract since operation ChooseDeliverySlot is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.techfortesco.com/ChooseDeliverySlot", ReplyAction="*")]
        ChooseDeliverySlotResponse ChooseDeliverySlot(ChooseDeliverySlotRequest request);
        
        // CODEGEN: Generating message contract since operation ListPendingOrders is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.techfortesco.com/ListPendingOrders", ReplyAction="*")]
        ListPendingOrdersResponse ListPendingOrders(ListPendingOrdersRequest request);
        
        // CODEGEN: Generating message contract since operation AmendOrder_Start is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.techfortesco.com/AmendOrder_Start", ReplyAction="*")]
        AmendOrder_StartResponse AmendOrder_Start(AmendOrder_StartRequest request);
        
        // CODEGEN: Generating message contract since operation AmendOrder_Save is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.techfortesco.com/AmendOrder_Save", ReplyAction="*")]
        AmendOrder_SaveResponse AmendOrder_Save(AmendOrder_SaveRequest request);
        
        // CODEGEN: Generating message contract since operation AmendOrder_Cancel is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.techfortesco.com/AmendOrder_Cancel", ReplyAction="*")]
        AmendOrder_CancelResponse AmendOrder_Cancel(AmendOrder_CancelRequest request);
    }
}

#pragma warning restore 1591
