using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Linq;
using PelteDex.Core.TescoSecureEndpoint;

namespace PelteDex.StandInServer
{
    /// <summary>
    /// The Tesco grocery SOAP service (techfortesco.com, SOAP 1.1 document/literal): Login, ProductSearch,
    /// ListProductCategories, ListProductsByCategory, GetExtendedProductInfo, GetBasket, ChangeBasket,
    /// ListDeliverySlots and ChooseDeliverySlot, read and written with the service's own data contracts.
    /// Shoppers, categories and products come from Data/tesco.xml; each login opens a session and each
    /// shopper keeps one basket while the stand-in runs. The delivery slots are two a day (9-11 and
    /// 18-20) for the next seven days. Other operations answer a SOAP fault.
    /// </summary>
    public class TescoHandler : IHostHandler
    {
        private const string Ns = "http://www.techfortesco.com/";
        private const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
        private const int PageSize = 20;

        private readonly XElement data = XElement.Parse(StandInServer.ReadData("tesco.xml"));
        private readonly Dictionary<string, string> sessions = new Dictionary<string, string>();
        private readonly Dictionary<string, Dictionary<string, int>> baskets = new Dictionary<string, Dictionary<string, int>>();

        public bool Handle(HttpListenerContext context)
        {
            string action = (context.Request.Headers["SOAPAction"] ?? string.Empty).Trim('"');
            if (context.Request.HttpMethod != "POST" || !action.StartsWith(Ns))
                return false;

            XElement request = XDocument.Parse(StandInServer.ReadBody(context.Request)).Root
                .Element(XName.Get("Body", SoapNs)).Elements().First();
            object response;
            lock (sessions)
            {
                switch (request.Name.LocalName)
                {
                    case "Login":
                        response = Login(Read<LoginRequestBody>(request));
                        break;
                    case "ProductSearch":
                        response = ProductSearch(Read<ProductSearchRequestBody>(request));
                        break;
                    case "ListProductCategories":
                        response = ListProductCategories(Read<ListProductCategoriesRequestBody>(request));
                        break;
                    case "ListProductsByCategory":
                        response = ListProductsByCategory(Read<ListProductsByCategoryRequestBody>(request));
                        break;
                    case "GetExtendedProductInfo":
                        response = GetExtendedProductInfo(Read<GetExtendedProductInfoRequestBody>(request));
                        break;
                    case "ListDeliverySlots":
                        response = ListDeliverySlots(Read<ListDeliverySlotsRequestBody>(request));
                        break;
                    case "ChooseDeliverySlot":
                        response = ChooseDeliverySlot(Read<ChooseDeliverySlotRequestBody>(request));
                        break;
                    case "GetBasket":
                        response = GetBasket(Read<GetBasketRequestBody>(request));
                        break;
                    case "ChangeBasket":
                        response = ChangeBasket(Read<ChangeBasketRequestBody>(request));
                        break;
                    default:
                        Fault(context, "The stand-in does not offer " + request.Name.LocalName);
                        return true;
                }
            }

            var body = new StringWriter();
            using (XmlWriter writer = XmlWriter.Create(body, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                writer.WriteStartElement("s", "Envelope", SoapNs);
                writer.WriteStartElement("s", "Body", SoapNs);
                new DataContractSerializer(response.GetType(), request.Name.LocalName + "Response", Ns).WriteObject(writer, response);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            StandInServer.Write(context, 200, "text/xml", body.ToString());
            return true;
        }

        private LoginResponseBody Login(LoginRequestBody request)
        {
            XElement customer = data.Elements("customer").FirstOrDefault(c =>
                string.Equals((string)c.Attribute("email"), request.email, StringComparison.OrdinalIgnoreCase) && (string)c.Attribute("password") == request.password);
            if (customer == null)
                return new LoginResponseBody(Status(100, "Login failed: unknown e-mail address or wrong password"), null);

            string key = Guid.NewGuid().ToString("N");
            sessions[key] = (string)customer.Attribute("email");
            if (!baskets.ContainsKey(sessions[key]))
                baskets[sessions[key]] = new Dictionary<string, int>();
            return new LoginResponseBody(Status(0, null), new Session { SessionKey = key });
        }

        private ProductSearchResponseBody ProductSearch(ProductSearchRequestBody request)
        {
            if (!sessions.ContainsKey(request.session.SessionKey))
                return new ProductSearchResponseBody(NoSession(), null, 0, 0);

            var found = Products().Where(p => StandInServer.Matches((string)p.Attribute("name"), request.searchString)).ToList();
            int page = Math.Max(request.pageNumber, 1);
            Product[] products = found.Skip((page - 1) * PageSize).Take(PageSize).Select(p => ToProduct(p, 0)).ToArray();
            return new ProductSearchResponseBody(Status(0, null), products, (found.Count + PageSize - 1) / PageSize, found.Count);
        }

        private ListProductCategoriesResponseBody ListProductCategories(ListProductCategoriesRequestBody request)
        {
            if (!sessions.ContainsKey(request.session.SessionKey))
                return new ListProductCategoriesResponseBody(NoSession(), null);
            return new ListProductCategoriesResponseBody(Status(0, null), data.Elements("category")
                .Select(c => new Category { Id = (string)c.Attribute("id"), Name = (string)c.Attribute("name") }).ToArray());
        }

        private ListProductsByCategoryResponseBody ListProductsByCategory(ListProductsByCategoryRequestBody request)
        {
            if (!sessions.ContainsKey(request.session.SessionKey))
                return new ListProductsByCategoryResponseBody(NoSession(), null);
            XElement shelf = data.Elements("category").FirstOrDefault(c => request.shelf != null && (string)c.Attribute("id") == request.shelf.Id);
            if (shelf == null)
                return new ListProductsByCategoryResponseBody(Status(200, "Unknown category"), null);
            return new ListProductsByCategoryResponseBody(Status(0, null), shelf.Elements("product").Select(p => ToProduct(p, 0)).ToArray());
        }

        private GetExtendedProductInfoResponseBody GetExtendedProductInfo(GetExtendedProductInfoRequestBody request)
        {
            if (!sessions.ContainsKey(request.session.SessionKey))
                return new GetExtendedProductInfoResponseBody(NoSession(), null);
            var found = new List<Product>();
            foreach (Product item in request.products ?? new Product[0])
            {
                XElement product = Products().FirstOrDefault(p => (string)p.Attribute("id") == item.ProductId);
                if (product == null)
                    return new GetExtendedProductInfoResponseBody(Status(200, "Unknown product " + item.ProductId), null);
                found.Add(ToProduct(product, 0));
            }
            return new GetExtendedProductInfoResponseBody(Status(0, null), found.ToArray());
        }

        private ListDeliverySlotsResponseBody ListDeliverySlots(ListDeliverySlotsRequestBody request)
        {
            if (!sessions.ContainsKey(request.session.SessionKey))
                return new ListDeliverySlotsResponseBody(NoSession(), null);
            return new ListDeliverySlotsResponseBody(Status(0, null), Slots(request.TrueIfThisWeekOnly).ToArray());
        }

        /// <summary>
        /// Books one of the slots ListDeliverySlots offers; any other slot id is refused.
        /// </summary>
        private ChooseDeliverySlotResponseBody ChooseDeliverySlot(ChooseDeliverySlotRequestBody request)
        {
            if (!sessions.ContainsKey(request.session.SessionKey))
                return new ChooseDeliverySlotResponseBody(NoSession());
            string id = request.deliverySlot == null ? null : request.deliverySlot.DeliverySlotId;
            if (!Slots(false).Any(s => s.DeliverySlotId == id))
                return new ChooseDeliverySlotResponseBody(Status(300, "Unknown delivery slot " + id));
            // No booking is stored, so the status code in this reply is the only effect of the
            // call, whereas the real service keeps the chosen slot for the shopper.
            return new ChooseDeliverySlotResponseBody(Status(0, null));
        }

        private static IEnumerable<DeliverySlot> Slots(bool thisWeekOnly)
        {
            for (int day = 1; day <= 7; day++)
            {
                DateTime date = DateTime.Today.AddDays(day);
                if (thisWeekOnly && date.DayOfWeek == DayOfWeek.Monday)
                    yield break;
                foreach (int hour in new[] { 9, 18 })
                    yield return new DeliverySlot { DeliverySlotId = date.ToString("yyyyMMdd") + hour.ToString("00"), SlotDateTimeStart = date.AddHours(hour), SlotDateTimeEnd = date.AddHours(hour + 2) };
            }
        }

        private GetBasketResponseBody GetBasket(GetBasketRequestBody request)
        {
            string shopper;
            if (!sessions.TryGetValue(request.session.SessionKey, out shopper))
                return new GetBasketResponseBody(NoSession(), null, false);
            return new GetBasketResponseBody(Status(0, null), Basket(shopper), false);
        }

        /// <summary>
        /// Sets each product's quantity in the basket to its NewQuantity; 0 takes it out.
        /// </summary>
        private ChangeBasketResponseBody ChangeBasket(ChangeBasketRequestBody request)
        {
            string shopper;
            if (!sessions.TryGetValue(request.session.SessionKey, out shopper))
                return new ChangeBasketResponseBody(NoSession(), null);

            Dictionary<string, int> basket = baskets[shopper];
            foreach (Product item in request.items ?? new Product[0])
            {
                if (!Products().Any(p => (string)p.Attribute("id") == item.ProductId))
                    return new ChangeBasketResponseBody(Status(200, "Unknown product " + item.ProductId), Basket(shopper));
                if (item.NewQuantity > 0)
                    basket[item.ProductId] = (int)item.NewQuantity;
                else
                    basket.Remove(item.ProductId);
            }
            return new ChangeBasketResponseBody(Status(0, null), Basket(shopper));
        }

        private Basket Basket(string shopper)
        {
            var items = baskets[shopper]
                .Select(i => ToProduct(Products().First(p => (string)p.Attribute("id") == i.Key), i.Value))
                .ToArray();
            return new Basket
            {
                BasketId = Math.Abs(shopper.GetHashCode()).ToString(),
                Items = items.Select(p => new BasketLine { Item = p }).ToArray(),
                BasketGuidePrice = items.Sum(p => p.Price * p.Quantity)
            };
        }

        private IEnumerable<XElement> Products()
        {
            return data.Elements("category").Elements("product");
        }

        private static Product ToProduct(XElement product, int quantity)
        {
            return new Product
            {
                ProductId = (string)product.Attribute("id"),
                Name = (string)product.Attribute("name"),
                Price = (double)product.Attribute("price"),
                UnitPrice = (double)product.Attribute("unitPrice"),
                UnitType = (string)product.Attribute("unitType"),
                Quantity = quantity
            };
        }

        private static ResponseStatus Status(int code, string info)
        {
            return new ResponseStatus { StatusCode = code, StatusInfo = info ?? "Command Processed OK" };
        }

        private static ResponseStatus NoSession()
        {
            return Status(150, "Not logged in: unknown session");
        }

        private static T Read<T>(XElement body)
        {
            using (XmlReader reader = body.CreateReader())
                return (T)new DataContractSerializer(typeof(T), body.Name.LocalName, Ns).ReadObject(reader);
        }

        private static void Fault(HttpListenerContext context, string message)
        {
            var fault = new XElement(XName.Get("Envelope", SoapNs), new XAttribute(XNamespace.Xmlns + "s", SoapNs),
                new XElement(XName.Get("Body", SoapNs),
                    new XElement(XName.Get("Fault", SoapNs),
                        new XElement("faultcode", "s:Client"),
                        new XElement("faultstring", message))));
            StandInServer.Write(context, 500, "text/xml", fault.ToString());
        }
    }
}
