/*
 * Wraps a SOAP shopping service. Each call opens a fresh client proxy, makes sure a login session
 * exists, calls one remote operation and turns a nonzero status code into an exception carrying
 * the service's status text. The session and three product caches are static, so every instance
 * shares them; constructing an instance replaces the caches with empty ones but keeps the session.
 * Search, basket, category and array detail results feed a name-keyed cache that GetCachedProduct
 * reads without a remote call. Single-product details and category listings have caches of their
 * own.
 */
namespace PelteDex.Services.Tesco
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using PelteDex.Core;
    using PelteDex.Core.TescoSecureEndpoint;
    using PelteDex.Shared;

    public class TescoSearch
    {
        /// <summary>
        /// Shared by all instances and set only by a successful Login. Once set, it is reused for
        /// every later call and never cleared here.
        /// </summary>
        public static Session Session { get; private set; }

        /// <summary>
        /// Read from configuration on each access, so NewProxy uses whatever value the
        /// configuration holds at call time.
        /// </summary>
        private static string EndPoint { get { return ServiceConfigurationManager.TescoEndpoint; } }
        private const string DeveloperKey = "YOUR_DEVELOPER_KEY";
        private const string ApplicationKey = "YOUR_APPLICATION_KEY";
        /// <summary>
        /// Keyed by product name. Most paths keep the first product seen for a name, while the
        /// array overload of GetProductDetails overwrites it.
        /// </summary>
        private static Dictionary<string, Product> _productNameCache;
        /// <summary>
        /// Keyed by ProductId and filled only by the single-product GetProductDetails.
        /// </summary>
        private static Dictionary<string, Product> _productCache;
        /// <summary>
        /// Keyed by category Id. A hit returns the stored array without calling the service, and
        /// entries are removed only when a new instance resets the cache.
        /// </summary>
        private static Dictionary<string, Product[]> _categoryCache;

        public string Username { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// Because the caches are static, creating a second instance discards everything cached
        /// through the first, though Session survives.
        /// </summary>
        public TescoSearch()
        {
            _productNameCache = new Dictionary<string, Product>();
            _productCache = new Dictionary<string, Product>();
            _categoryCache = new Dictionary<string, Product[]>();
        }

        private static SOAPServiceSoapClient NewProxy()
        {
            var binding = new BasicHttpBinding(EndPoint.StartsWith("https") ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None);
            return new SOAPServiceSoapClient(binding, new EndpointAddress(EndPoint));
        }

        /// <summary>
        /// Logs in on first use with the current Username and Password. It either returns true or
        /// throws: Login throws on a bad status, and a good status with no session raises the "You
        /// must login first" exception.
        /// </summary>
        private bool EnsureSession()
        {
            if (Session == null)
            {
                if (!Login())
                {
                    throw new Exception("You must login first");
                }
            }
            return true;
        }

        /// <summary>
        /// Stores the session only when the status code is 0. Any other code throws with the
        /// service's status text and leaves the previous Session untouched. The return value
        /// reports whether the service actually handed back a session.
        /// </summary>
        public bool Login()
        {
            Session session;
            SOAPServiceSoapClient proxy = NewProxy();
            var status = proxy.Login(Username, Password, DeveloperKey, ApplicationKey, out session);

            if (status.StatusCode == 0)
            {
                Session = session;
            }
            else
            {
                throw new Exception(status.StatusInfo);
            }

            return session != null;
        }

        public Basket GetBasket()
        {
            if (!EnsureSession())
            {
                return null;
            }

            Basket basket = null;
            bool basketEmpty = false;

            SOAPServiceSoapClient proxy = NewProxy();

            var status = proxy.GetBasket(Session, out basket, out basketEmpty);
            if (status.StatusCode == 0)
            {
                // Each basket product goes into the name cache unless a product with that name is
                // already there, so GetCachedProduct can find it later.
                foreach (var item in basket.Items)
                {
                    if (!_productNameCache.ContainsKey(item.Item.Name))
                    {
                        _productNameCache.Add(item.Item.Name, item.Item);
                    }
                }
                return basket;
            }
            else
                throw new Exception(status.StatusInfo);
        }

        public Basket UpdateBasket(ITescoProduct[] products)
        {
            if (!EnsureSession())
            {
                return null;
            }

            Basket updatedBasket = null;

            SOAPServiceSoapClient proxy = NewProxy();
            // Cast<Product> throws InvalidCastException if any ToProduct result is not a Product,
            // before the service is contacted.
            Product[] ps = products.Select(p=>p.ToProduct()).Cast<Product>().ToArray();
            var status = proxy.ChangeBasket(Session, ps, out updatedBasket);
            if (status.StatusCode == 0)
            {
                return updatedBasket;
            }
            else
                throw new Exception(status.StatusInfo);

        }

        public TescoSearchResponse SearchFoods(string term, int pageNumber, int limit)
        {
            if (!EnsureSession())
            {
                return null;
            }

            SOAPServiceSoapClient proxy = NewProxy();
            Product[] products = new Product[0];
            int totalPages;
            int totalProducts;

            // The paging totals come back through out parameters and are passed to
            // TescoSearchResponse together with the page of products.
            var status = proxy.ProductSearch(Session, term, true, pageNumber, out products, out totalPages, out totalProducts);
            if (status.StatusCode == 0)
            {
                foreach (var p in products)
                {
                    if (!_productNameCache.ContainsKey(p.Name))
                    {
                        _productNameCache.Add(p.Name, p);
                    }
                }
                return new TescoSearchResponse(products, totalPages, totalProducts);
            }
            else
                throw new Exception(status.StatusInfo);

        }

        /// <summary>
        /// Purely local. Returns null for a null, empty or whitespace name, or for a name the
        /// caching methods have never stored.
        /// </summary>
        public Product GetCachedProduct(string fullProductName)
        {
            Product p = null;
            if(!string.IsNullOrWhiteSpace(fullProductName))
                _productNameCache.TryGetValue(fullProductName, out p);
            return p;
        }
        
        public ITescoProduct GetProductDetails(ITescoProduct product)
        {
            if (!EnsureSession())
            {
                return null;
            }

            SOAPServiceSoapClient proxy = NewProxy();
            Product[] products = new Product[1];
            Product p = null;
            // The session check above runs first, so even a cache hit may trigger a login. This
            // cache is keyed by ProductId, separately from the name cache.
            if (_productCache.TryGetValue(product.ProductId, out p))
            {
                return p;
            }
                

            var status = proxy.GetExtendedProductInfo(Session, new Product[] { product.ToProduct() as Product }, out products);

            if (status.StatusCode == 0)
            {
                // Only the first returned product is used. An empty result returns null and caches
                // nothing.
                p = products.FirstOrDefault();
                if (p != null)
                {
                    _productCache.Add(p.ProductId, p);
                }
                return p;
            }
            else
                throw new Exception(status.StatusInfo);

        }

        public ITescoProduct[] GetProductDetails(ITescoProduct[] products)
        {
            if (!EnsureSession())
            {
                return null;
            }

            SOAPServiceSoapClient proxy = NewProxy();
            Product[] ps = new Product[0];
            Product[] pa = products.Select(p => p.ToProduct()).Cast<Product>().ToArray();

                
            var status = proxy.GetExtendedProductInfo(Session, pa, out ps);
            if (status.StatusCode == 0)
            {
                // Unlike the other paths, an existing entry is replaced, so detailed results
                // overwrite whatever a search or basket stored under the same name.
                foreach (var p in ps)
                {
                    if (!_productNameCache.ContainsKey(p.Name))
                    {
                        _productNameCache.Add(p.Name, p);
                    }
                    else
                    {
                        _productNameCache[p.Name] = p;
                    }
                }
                return ps;
            }
            else
                throw new Exception(status.StatusInfo);

        }
        public IEnumerable<Category> GetCategories()
        {
            if (!EnsureSession())
            {
                return null;
            }

            SOAPServiceSoapClient proxy = NewProxy();
            Category[] categories = new Category[0];
            var status = proxy.ListProductCategories(Session, out categories);
            if (status.StatusCode == 0)
            {
                return categories;
            }
            else
                throw new Exception(status.StatusInfo);
        }

        public IEnumerable<ITescoProduct> GetProductsByCategory(Category category)
        {
            if (!EnsureSession())
            {
                return null;
            }

            SOAPServiceSoapClient proxy = NewProxy();
            Product[] products = new Product[0];
            // On a hit the cached array is returned as it is. On a miss the service call refills
            // products.
            if (_categoryCache.TryGetValue(category.Id, out products))
            {
                return products;
            }
            var status = proxy.ListProductsByCategory(Session, category, false, out products);
            if (status.StatusCode == 0)
            {
                // The array is cached before the name loop runs, so later calls for this category
                // skip the service entirely.
                _categoryCache.Add(category.Id, products);
                foreach (var p in products)
                {
                    if (!_productNameCache.ContainsKey(p.Name))
                    {
                        _productNameCache.Add(p.Name, p);
                    }
                }
                return products;
            }
            else
                throw new Exception(status.StatusInfo);



        }
        /// <summary>
        /// thisWeekOnly is passed straight to the service, and the result is not cached.
        /// </summary>
        public DeliverySlot[] ListDeliverySlots(bool thisWeekOnly)
        {
            if (!EnsureSession())
            {
                return null;
            }

            DeliverySlot[] slots = new DeliverySlot[0];
            SOAPServiceSoapClient proxy = NewProxy();

            var status = proxy.ListDeliverySlots(Session, thisWeekOnly, out slots);
            if (status.StatusCode == 0)
            {
                return slots;
            }
            else
                throw new Exception(status.StatusInfo);

        }
        /// <summary>
        /// Books the slot and, on success, writes its id and start time to the console. A nonzero
        /// status throws before anything is written.
        /// </summary>
        public void ChooseDeliverySlot(DeliverySlot slot)
        {
            if (!EnsureSession())
            {
                throw new Exception("Not logged in");
            }
            SOAPServiceSoapClient proxy = NewProxy();

            var status = proxy.ChooseDeliverySlot(Session, slot);
            if (status.StatusCode != 0)
                throw new Exception(status.StatusInfo);
            // The "R" format prints the start time in RFC 1123 form.
            Console.WriteLine("Slot booked: {0} - {1}", slot.DeliverySlotId, slot.SlotDateTimeStart.ToString("R"));
        }

        /// <summary>
        /// Makes the remote basket match selectedBasket in three calls. It reads the current
        /// basket, sends every existing item back with NewQuantity 0 to empty it, then sends the
        /// selected items with their quantities. The clearing step comes first so that items
        /// missing from selectedBasket do not remain in the final basket.
        /// </summary>
        public Basket ReplaceBasket(TescoBasketBase selectedBasket)
        {
            if (!EnsureSession())
            {
                return null;
            }

            Basket basket = null;
            Basket retBasket = null;
            Basket resBasket = null;
            bool basketEmpty = false;
            SOAPServiceSoapClient proxy = NewProxy();

            var status = proxy.GetBasket(Session, out retBasket, out basketEmpty);
            if (status.StatusCode != 0)
            {
                throw new Exception(status.StatusInfo);
            }

            foreach (var item in retBasket.Items)
            {
                // Changing the returned items in place lets the same objects be resent as the
                // clearing request.
                item.Item.NewQuantity = 0;
            }

            var output = proxy.ChangeBasket(Session, retBasket.Items.Select(i => i.Item).ToArray(), out resBasket);
            if (output.StatusCode != 0)
            {
                throw new Exception(output.StatusInfo);
            }
            // Builds fresh Product objects that carry only id, name, price and the wanted quantity
            // as NewQuantity.
            Product[] products = selectedBasket.Items.Select(i => new Product { ProductId = i.ProductId, Name = i.Name, NewQuantity = i.Quantity, Price = i.Price }).ToArray();
            status = proxy.ChangeBasket(Session, products, out basket);
            if (status.StatusCode == 0)
            {
                return basket;
            }
            else
                throw new Exception(status.StatusInfo);
        }
    }

    /// <summary>
    /// Holds one page of search results with the totals the service reported. The parameterless
    /// constructor leaves Products null and both counts 0.
    /// </summary>
    public class TescoSearchResponse
    {
        public IEnumerable<Product> Products { get; private set; }
        public int NumPages { get; private set; }
        public int NumProducts { get; private set; }

        public TescoSearchResponse() { }

        public TescoSearchResponse(IEnumerable<Product> products, int totalPages, int totalProducts)
        {
            Products = products;
            NumPages = totalPages;
            NumProducts = totalProducts;
        }
    }
}
