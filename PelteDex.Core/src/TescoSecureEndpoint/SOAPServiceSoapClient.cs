// The client of the Tesco SOAP service, in the form svcutil generates it for SOAPServiceSoap: each
// operation through the channel, and the unwrapped calls the program makes.
#pragma warning disable 1591

namespace PelteDex.Core.TescoSecureEndpoint {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface SOAPServiceSoapChannel : PelteDex.Core.TescoSecureEndpoint.SOAPServiceSoap, System.ServiceModel.IClientChannel {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class SOAPServiceSoapClient : System.ServiceModel.ClientBase<PelteDex.Core.TescoSecureEndpoint.SOAPServiceSoap>, PelteDex.Core.TescoSecureEndpoint.SOAPServiceSoap {
        
        public SOAPServiceSoapClient() {
        }
        
        public SOAPServiceSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public SOAPServiceSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PelteDex.Core.TescoSecureEndpoint.GetServiceDateTimeResponse PelteDex.Core.TescoSecureEndpoint.SOAPServiceSoap.GetServiceDateTime(PelteDex.Core.TescoSecureEndpoint.GetServiceDateTimeRequest request) {
            return base.Channel.GetServiceDateTime(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PelteDex.Core.TescoSecureEndpoint.LoginResponse PelteDex.Core.TescoSecureEndpoint.SOAPServiceSoap.Login(PelteDex.Core.TescoSecureEndpoint.LoginRequest request) {
            return base.Channel.Login(request);
        }
        
        public PelteDex.Core.TescoSecureEndpoint.ResponseStatus Login(string email, string password, string developerKey, string applicationKey, out PelteDex.Core.TescoSecureEndpoint.Session session) {
            PelteDex.Core.TescoSecureEndpoint.LoginRequest inValue = new PelteDex.Core.TescoSecureEndpoint.LoginRequest();
            inValue.Body = new PelteDex.Core.TescoSecureEndpoint.LoginRequestBody();
            inValue.Body.email = email;
            inValue.Body.password = password;
            inValue.Body.developerKey = developerKey;
            inValue.Body.applicationKey = applicationKey;
            PelteDex.Core.TescoSecureEndpoint.LoginResponse retVal = ((PelteDex.Core.TescoSecureEndpoint.SOAPServiceSoap)(this)).Login(inValue);
            session = retVal.Body.session;
            return retVal.Body.LoginResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PelteDex.Core.TescoSecureEndpoint.LogEventResponse PelteDex.Core.TescoSecureEndpoint.SOAPServiceSoap.LogEvent(PelteDex.Core.TescoSecureEndpoint.LogEventRequest request) {
            return base.Channel.LogEvent(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PelteDex.Core.TescoSecureEndpoint.GetExtendedProductInfoResponse PelteDex.Core.TescoSecureEndpoint.SOAPServiceSoap.GetExtendedProductInfo(PelteDex.Core.TescoSecureEndpoint.GetExtendedProductInfoRequest request) {
            return base.Channel.GetExtendedProductInfo(request);
        }
        
        public PelteDex.Core.TescoSecureEndpoint.ResponseStatus GetExtendedProductInfo(PelteDex.Core.TescoSecureEndpoint.Session session, PelteDex.Core.TescoSecureEndpoint.Product[] products, out PelteDex.Core.TescoSecureEndpoint.Product[] extendedProducts) {
            PelteDex.Core.TescoSecureEndpoint.GetExtendedProductInfoRequest inValue = new PelteDex.Core.TescoSecureEndpoint.GetExtendedProductInfoRequest();
            inValue.Body = new PelteDex.Core.TescoSecureEndpoint.GetExtendedProductInfoRequestBody();
            inValue.Body.session = session;
            inValue.Body.products = products;
            PelteDex.Core.TescoSecureEndpoint.GetExtendedProductInfoResponse retVal = ((PelteDex.Core.TescoSecureEndpoint.SOAPServiceSoap)(this)).GetExtendedProductInfo(inValue);
            extendedProducts = retVal.Body.extendedProducts;
            return retVal.Body.GetExtendedProductInfoResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PelteDex.Core.TescoSecureEndpoint.ProductSearchResponse PelteDex.Core.TescoSecureEndpoint.SOAPServiceSoap.ProductSearch(PelteDex.Core.TescoSecureEndpoint.ProductSearchRequest request) {
            return base.Channel.ProductSearch(request);
        }
        
        public PelteDex.Core.TescoSecureEndpoint.ResponseStatus ProductSearch(PelteDex.Core.TescoSecureEndpoint.Session session, string searchString, bool getExtendedInfo, int pageNumber, out PelteDex.Core.TescoSecureEndpoint.Product[] products, out int totalPageCount, out int totalProductCount) {
            PelteDex.Core.TescoSecureEndpoint.ProductSearchRequest inValue = new PelteDex.Core.TescoSecureEndpoint.ProductSearchRequest();
            inValue.Body = new PelteDex.Core.TescoSecureEndpoint.ProductSearchRequestBody();
            inValue.Body.session = session;
            inValue.Body.searchString = searchString;
            inValue.Body.getExtendedInfo = getExtendedInfo;
            inValue.Body.pageNumber = pageNumber;
            PelteDex.Core.TescoSecureEndpoint.ProductSearchResponse retVal = ((PelteDex.Core.TescoSecureEndpoint.SOAPServiceSoap)(this)).ProductSearch(inValue);
            products = retVal.Body.products;
            totalPageCount = retVal.Body.totalPageCount;
            totalProductCount = retVal.Body.totalProductCount;
            return retVal.Body.ProductSearchResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PelteDex.Core.TescoSecureEndpoint.ListProductOffersResponse PelteDex.Core.TescoSecureEndpoint.SOAPServiceSoap.ListProductOffers(PelteDex.Core.TescoSecureEndpoint.ListProductOffersRequest request) {
            return base.Channel.ListProductOffers(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PelteDex.Core.TescoSecureEndpoint.ListProductCategoriesResponse PelteDex.Core.TescoSecureEndpoint.SOAPServiceSoap.ListProductCategories(PelteDex.Core.TescoSecureEndpoint.ListProductCategoriesRequest request) {
            return base.Channel.ListProductCategories(request);
        }
        
        public PelteDex.Core.TescoSecureEndpoint.ResponseStatus ListProductCategories(PelteDex.Core.TescoSecureEndpoint.Session session, out PelteDex.Core.TescoSecureEndpoint.Category[] categories) {
            PelteDex.Core.TescoSecureEndpoint.ListProductCategoriesRequest inValue = new PelteDex.Core.TescoSecureEndpoint.ListProductCategoriesRequest();
            inValue.Body = new PelteDex.Core.TescoSecureEndpoint.ListProductCategoriesRequestBody();
            inValue.Body.session = session;
            PelteDex.Core.TescoSecureEndpoint.ListProductCategoriesResponse retVal = ((PelteDex.Core.TescoSecureEndpoint.SOAPServiceSoap)(this)).ListProductCategories(inValue);
            categories = retVal.Body.categories;
            return retVal.Body.ListProductCategoriesResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PelteDex.Core.TescoSecureEndpoint.ListProductsByCategoryResponse PelteDex.Core.TescoSecureEndpoint.SOAPServiceSoap.ListProductsByCategory(PelteDex.Core.TescoSecureEndpoint.ListProductsByCategoryRequest request) {
            return base.Channel.ListProductsByCategory(request);
        }
        
        public PelteDex.Core.TescoSecureEndpoint.ResponseStatus ListProductsByCategory(PelteDex.Core.TescoSecureEndpoint.Session session, PelteDex.Core.TescoSecureEndpoint.Category shelf, bool getExtendedInfo, out PelteDex.Core.TescoSecureEndpoint.Product[] products) {
            PelteDex.Core.TescoSecureEndpoint.ListProductsByCategoryRequest inValue = new PelteDex.Core.TescoSecureEndpoint.ListProductsByCategoryRequest();
            inValue.Body = new PelteDex.Core.TescoSecureEndpoint.ListProductsByCategoryRequestBody();
            inValue.Body.session = session;
            inValue.Body.shelf = shelf;
            inValue.Body.getExtendedInfo = getExtendedInfo;
            PelteDex.Core.TescoSecureEndpoint.ListProductsByCategoryResponse retVal = ((PelteDex.Core.TescoSecureEndpoint.SOAPServiceSoap)(this)).ListProductsByCategory(inValue);
            products = retVal.Body.products;
            return retVal.Body.ListProductsByCategoryResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PelteDex.Core.TescoSecureEndpoint.ListDeliverySlotsResponse PelteDex.Core.TescoSecureEndpoint.SOAPServiceSoap.ListDeliverySlots(PelteDex.Core.TescoSecureEndpoint.ListDeliverySlotsRequest request) {
            return base.Channel.ListDeliverySlots(request);
        }
        
        public PelteDex.Core.TescoSecureEndpoint.ResponseStatus ListDeliverySlots(PelteDex.Core.TescoSecureEndpoint.Session session, bool TrueIfThisWeekOnly, out PelteDex.Core.TescoSecureEndpoint.DeliverySlot[] deliverySlots) {
            PelteDex.Core.TescoSecureEndpoint.ListDeliverySlotsRequest inValue = new PelteDex.Core.TescoSecureEndpoint.ListDeliverySlotsRequest();
            inValue.Body = new PelteDex.Core.TescoSecureEndpoint.ListDeliverySlotsRequestBody();
            inValue.Body.session = session;
            inValue.Body.TrueIfThisWeekOnly = TrueIfThisWeekOnly;
            PelteDex.Core.TescoSecureEndpoint.ListDeliverySlotsResponse retVal = ((PelteDex.Core.TescoSecureEndpoint.SOAPServiceSoap)(this)).ListDeliverySlots(inValue);
            deliverySlots = retVal.Body.deliverySlots;
            return retVal.Body.ListDeliverySlotsResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PelteDex.Core.TescoSecureEndpoint.ListFavouritesResponse PelteDex.Core.TescoSecureEndpoint.SOAPServiceSoap.ListFavourites(PelteDex.Core.TescoSecureEndpoint.ListFavouritesRequest request) {
            return base.Channel.ListFavourites(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PelteDex.Core.TescoSecureEndpoint.GetBasketResponse PelteDex.Core.TescoSecureEndpoint.SOAPServiceSoap.GetBasket(PelteDex.Core.TescoSecureEndpoint.GetBasketRequest request) {
            return base.Channel.GetBasket(request);
        }
        
        public PelteDex.Core.TescoSecureEndpoint.ResponseStatus GetBasket(PelteDex.Core.TescoSecureEndpoint.Session session, out PelteDex.Core.TescoSecureEndpoint.Basket basket, out bool inAmendOrderMode) {
            PelteDex.Core.TescoSecureEndpoint.GetBasketRequest inValue = new PelteDex.Core.TescoSecureEndpoint.GetBasketRequest();
            inValue.Body = new PelteDex.Core.TescoSecureEndpoint.GetBasketRequestBody();
            inValue.Body.session = session;
            PelteDex.Core.TescoSecureEndpoint.GetBasketResponse retVal = ((PelteDex.Core.TescoSecureEndpoint.SOAPServiceSoap)(this)).GetBasket(inValue);
            basket = retVal.Body.basket;
            inAmendOrderMode = retVal.Body.inAmendOrderMode;
            return retVal.Body.GetBasketResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PelteDex.Core.TescoSecureEndpoint.ChangeBasketResponse PelteDex.Core.TescoSecureEndpoint.SOAPServiceSoap.ChangeBasket(PelteDex.Core.TescoSecureEndpoint.ChangeBasketRequest request) {
            return base.Channel.ChangeBasket(request);
        }
        
        public PelteDex.Core.TescoSecureEndpoint.ResponseStatus ChangeBasket(PelteDex.Core.TescoSecureEndpoint.Session session, PelteDex.Core.TescoSecureEndpoint.Product[] items, out PelteDex.Core.TescoSecureEndpoint.Basket basket) {
            PelteDex.Core.TescoSecureEndpoint.ChangeBasketRequest inValue = new PelteDex.Core.TescoSecureEndpoint.ChangeBasketRequest();
            inValue.Body = new PelteDex.Core.TescoSecureEndpoint.ChangeBasketRequestBody();
            inValue.Body.session = session;
            inValue.Body.items = items;
            PelteDex.Core.TescoSecureEndpoint.ChangeBasketResponse retVal = ((PelteDex.Core.TescoSecureEndpoint.SOAPServiceSoap)(this)).ChangeBasket(inValue);
            basket = retVal.Body.basket;
            return retVal.Body.ChangeBasketResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PelteDex.Core.TescoSecureEndpoint.GetProductRatingResponse PelteDex.Core.TescoSecureEndpoint.SOAPServiceSoap.GetProductRating(PelteDex.Core.TescoSecureEndpoint.GetProductRatingRequest request) {
            return base.Channel.GetProductRating(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PelteDex.Core.TescoSecureEndpoint.GetMultipleProductRatingsResponse PelteDex.Core.TescoSecureEndpoint.SOAPServiceSoap.GetMultipleProductRatings(PelteDex.Core.TescoSecureEndpoint.GetMultipleProductRatingsRequest request) {
            return base.Channel.GetMultipleProductRatings(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PelteDex.Core.TescoSecureEndpoint.SetProductRatingResponse PelteDex.Core.TescoSecureEndpoint.SOAPServiceSoap.SetProductRating(PelteDex.Core.TescoSecureEndpoint.SetProductRatingRequest request) {
            return base.Channel.SetProductRating(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PelteDex.Core.TescoSecureEndpoint.ChooseDeliverySlotResponse PelteDex.Core.TescoSecureEndpoint.SOAPServiceSoap.ChooseDeliverySlot(PelteDex.Core.TescoSecureEndpoint.ChooseDeliverySlotRequest request) {
            return base.Channel.ChooseDeliverySlot(request);
        }
        
        public PelteDex.Core.TescoSecureEndpoint.ResponseStatus ChooseDeliverySlot(PelteDex.Core.TescoSecureEndpoint.Session session, PelteDex.Core.TescoSecureEndpoint.DeliverySlot deliverySlot) {
            PelteDex.Core.TescoSecureEndpoint.ChooseDeliverySlotRequest inValue = new PelteDex.Core.TescoSecureEndpoint.ChooseDeliverySlotRequest();
            inValue.Body = new PelteDex.Core.TescoSecureEndpoint.ChooseDeliverySlotRequestBody();
            inValue.Body.session = session;
            inValue.Body.deliverySlot = deliverySlot;
            PelteDex.Core.TescoSecureEndpoint.ChooseDeliverySlotResponse retVal = ((PelteDex.Core.TescoSecureEndpoint.SOAPServiceSoap)(this)).ChooseDeliverySlot(inValue);
            return retVal.Body.ChooseDeliverySlotResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PelteDex.Core.TescoSecureEndpoint.ListPendingOrdersResponse PelteDex.Core.TescoSecureEndpoint.SOAPServiceSoap.ListPendingOrders(PelteDex.Core.TescoSecureEndpoint.ListPendingOrdersRequest request) {
            return base.Channel.ListPendingOrders(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PelteDex.Core.TescoSecureEndpoint.AmendOrder_StartResponse PelteDex.Core.TescoSecureEndpoint.SOAPServiceSoap.AmendOrder_Start(PelteDex.Core.TescoSecureEndpoint.AmendOrder_StartRequest request) {
            return base.Channel.AmendOrder_Start(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PelteDex.Core.TescoSecureEndpoint.AmendOrder_SaveResponse PelteDex.Core.TescoSecureEndpoint.SOAPServiceSoap.AmendOrder_Save(PelteDex.Core.TescoSecureEndpoint.AmendOrder_SaveRequest request) {
            return base.Channel.AmendOrder_Save(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PelteDex.Core.TescoSecureEndpoint.AmendOrder_CancelResponse PelteDex.Core.TescoSecureEndpoint.SOAPServiceSoap.AmendOrder_Cancel(PelteDex.Core.TescoSecureEndpoint.AmendOrder_CancelRequest request) {
            return base.Channel.AmendOrder_Cancel(request);
        }
    }
}

#pragma warning restore 1591
