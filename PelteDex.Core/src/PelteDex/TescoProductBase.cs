/*
 * Holds one grocery product that can be built empty, copied from any ITescoProduct, or read from
 * an XML item element, and written back out as XML or as the web service's Product object. The
 * copy constructor and ToProduct carry every scalar field, while the XML reader and writer handle
 * only name, quantity, product id and price. Products sort by name, then by price.
 * BindableQuantity reads Quantity but writes NewQuantity, so an edit through it stages a new
 * quantity and leaves the current one unchanged.
 */
using System;
using System.Globalization;
using System.Xml.Linq;
using System.Windows;
using PelteDex.Shared;
using System.Security.Cryptography.X509Certificates;
using System.ComponentModel;
using PelteDex.Core;
using PelteDex.Core.TescoSecureEndpoint;
using Galrador;

namespace PelteDex
{
    /// <summary>
    /// Derives from DependencyObject, yet every property is a plain auto-property rather than a
    /// dependency property. None of the setters here raise PropertyChanged; the virtual properties
    /// let derived types override them and call OnPropertyChanged.
    /// </summary>
    public class TescoProductBase : DependencyObject, ITescoProduct, IPelteDexSerializable
    {
        #region Product Properties (Non-RDA Related)

        public virtual string Name { get; set; }
        public virtual string ProductId { get; set; }
        public virtual string BaseProductId {get; set; }
        public virtual string EANBarcode { get; set; }
        public virtual string ProductType { get; set; }
        public virtual Double Price { get; set; }
        public virtual Double UnitPrice { get; set; }
        public virtual string UnitType { get; set; }
        public virtual string PriceDescription { get; set; }
        public virtual Double Quantity { get; set; }
        public virtual Double NewQuantity { get; set; }
        public virtual string NoteForPersonalShopper { get; set; }
        public virtual string SubstitutionNote { get; set; }
        public virtual string ImagePath { get; set; }
        public virtual string OfferPromotion { get; set; }
        public virtual string OfferValidity { get; set; }
        public virtual string OfferLabelImagePath { get; set; }
        public virtual float Rating { get; set; }
        public virtual string ExtendedDescription { get; set; }
        public virtual string CookingAndUsage { get; set; }
        public virtual string StorageInfo { get; set; }
        public virtual string MaximumPurchaseQuantity { get; set; }
        public virtual string CheaperAlternativeProductId { get; set; }
        public virtual string HealthierAlternativeProductId { get; set; }

        /// <summary>
        /// These two arrays are not virtual, and no constructor sets them, so they start as null.
        /// The copy constructor, Clone, ToProduct and ToXElement all skip them.
        /// </summary>
        public Ingredient[] Ingredients { get; set; }
        public Nutrition[] Nutrients { get; set; }
        #endregion

        /// <summary>
        /// Calorie count and the percentage fields are whole numbers, while the gram amounts are
        /// floats.
        /// </summary>
        public virtual int RDA_Calories_Count { get; set; }
        public virtual int RDA_Calories_Percent { get; set; }
        public virtual float RDA_Sugar_Grammes { get; set; }
        public virtual int RDA_Sugar_Percent { get; set; }
        public virtual float RDA_Fat_Grammes { get; set; }
        public virtual int RDA_Fat_Percent { get; set; }
        public virtual float RDA_Saturates_Grammes { get; set; }
        public virtual int RDA_Saturates_Percent { get; set; }
        public virtual float RDA_Salt_Grammes { get; set; }
        public virtual int RDA_Salt_Percent { get; set; }


        /// <summary>
        /// Sets every string to empty rather than leaving it null, so CompareTo, ToString and the
        /// HtmlEncode calls in ToXElement work on a fresh object. The numeric assignments only
        /// repeat the defaults.
        /// </summary>
        public TescoProductBase() { 
            Name                               = String.Empty;
            ProductId                          = String.Empty;
            BaseProductId                      = String.Empty;
            EANBarcode                         = String.Empty;
            ProductType                        = String.Empty;
            Price                              = 0;
            UnitPrice                          = 0;
            UnitType                           = String.Empty;
            PriceDescription                   = String.Empty;
            Quantity                           = 0;
            NewQuantity                        = 0;
            NoteForPersonalShopper             = String.Empty;
            SubstitutionNote                   = String.Empty;
            ImagePath                          = String.Empty;
            OfferPromotion                     = String.Empty;
            OfferValidity                      = String.Empty;
            OfferLabelImagePath                = String.Empty;
            Rating                             = 0;
            ExtendedDescription                = String.Empty;
            CookingAndUsage                    = String.Empty;
            StorageInfo                        = String.Empty;
            MaximumPurchaseQuantity            = String.Empty;
            CheaperAlternativeProductId        = String.Empty;
            HealthierAlternativeProductId      = String.Empty;

            RDA_Calories_Count                 = 0;
            RDA_Calories_Percent               = 0;
            RDA_Sugar_Grammes                  = 0;
            RDA_Sugar_Percent                  = 0;
            RDA_Fat_Grammes                    = 0;
            RDA_Fat_Percent                    = 0;
            RDA_Saturates_Grammes              = 0;
            RDA_Saturates_Percent              = 0;
            RDA_Salt_Grammes                   = 0;
            RDA_Salt_Percent                   = 0;
        }

        /// <summary>
        /// Copies each scalar field one by one from the source. Strings are shared references,
        /// which is harmless because they are immutable. Ingredients and Nutrients are not copied,
        /// and a null product throws on the first property read.
        /// </summary>
        public TescoProductBase(ITescoProduct product) {
            Name                              = product.Name;
            ProductId                         = product.ProductId;
            BaseProductId                     = product.BaseProductId;
            EANBarcode                        = product.EANBarcode;
            ProductType                       = product.ProductType;
            Price                             = product.Price;
            UnitPrice                         = product.UnitPrice;
            UnitType                          = product.UnitType;
            PriceDescription                  = product.PriceDescription;
            Quantity                          = product.Quantity;
            NewQuantity                       = product.NewQuantity;
            NoteForPersonalShopper            = product.NoteForPersonalShopper;
            SubstitutionNote                  = product.SubstitutionNote;
            ImagePath                         = product.ImagePath;
            OfferPromotion                    = product.OfferPromotion;
            OfferValidity                     = product.OfferValidity;
            OfferLabelImagePath               = product.OfferLabelImagePath;
            Rating                            = product.Rating;
            ExtendedDescription               = product.ExtendedDescription;
            CookingAndUsage                   = product.CookingAndUsage;
            StorageInfo                       = product.StorageInfo;
            MaximumPurchaseQuantity           = product.MaximumPurchaseQuantity;
            CheaperAlternativeProductId       = product.CheaperAlternativeProductId;
            HealthierAlternativeProductId     = product.HealthierAlternativeProductId;

            RDA_Calories_Count                = product.RDA_Calories_Count;
            RDA_Calories_Percent              = product.RDA_Calories_Percent;
            RDA_Sugar_Grammes                 = product.RDA_Sugar_Grammes;
            RDA_Sugar_Percent                 = product.RDA_Sugar_Percent;
            RDA_Fat_Grammes                   = product.RDA_Fat_Grammes;
            RDA_Fat_Percent                   = product.RDA_Fat_Percent;
            RDA_Saturates_Grammes             = product.RDA_Saturates_Grammes;
            RDA_Saturates_Percent             = product.RDA_Saturates_Percent;
            RDA_Salt_Grammes                  = product.RDA_Salt_Grammes;
            RDA_Salt_Percent                  = product.RDA_Salt_Percent;
        }

        /// <summary>
        /// Chains to the default constructor, so every field not read here stays empty or zero.
        /// Each of the four child elements must exist, or .Value throws. Quantity goes through
        /// Convert.ToInt32, so a fractional value such as "2.5" throws even though the property is
        /// a double. Price is parsed with the invariant culture. For example, name "Milk", quantity
        /// "2", productid "123" and price "0.89" give Quantity 2.0 and Price 0.89.
        /// </summary>
        public TescoProductBase(XElement element) : this() {
            Name                               = element.Element("name").Value.HtmlDecode();
            Quantity                           = Convert.ToInt32(element.Element("quantity").Value);
            ProductId                          = (element.Element("id") ?? element.Element("productid")).Value.HtmlDecode();
            Price                              = Convert.ToDouble(element.Element("price").Value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Should raise "PropertyChangedEvent" on any PelteDex.Shared.ITescoProduct derived type
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null check is needed because the event delegate is null while nobody has subscribed.
        /// </summary>
        protected virtual void OnPropertyChanged(String strPropertyName) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
            }
        }

        /// <summary>
        /// For example, Name "Milk" and ProductId "123" produce "Milk (123)".
        /// </summary>
        public override string ToString() {
            return String.Format("{0} ({1})", Name, ProductId);
        }

        /// <summary>
        /// Writes an item element with children in the order id, quantity, price, name. Id and name
        /// go through HtmlEncode; the two numbers are formatted by LINQ to XML using XmlConvert,
        /// which is culture-invariant. The id is written under the element name "productid", the
        /// name the XML constructor reads.
        /// </summary>
        public XElement ToXElement() {
            XElement product =
                 new XElement("item",
                             new XElement("productid", ProductId.ToString().HtmlEncode()),
                             new XElement("quantity", Quantity),
                             new XElement("price", Price),
                             new XElement("name", Name.HtmlEncode())
                             );
            return product;
        }

        /// <summary>
        /// Anything that is not an ITescoProduct, null included, makes the cast yield null and
        /// returns 1, so this product sorts after it.
        /// </summary>
        public int CompareTo(object obj) {
            ITescoProduct product = obj as ITescoProduct;

            if (product is ITescoProduct) return CompareTo(product);

            return 1;
        }

        /// <summary>
        /// Orders by Name using culture-sensitive string comparison, with Price only breaking ties.
        /// For example, "Apples" at 1.00 against "Apples" at 0.80 has equal names, so
        /// 1.00.CompareTo(0.80) returns 1. A null Name on this object throws.
        /// </summary>
        public int CompareTo(ITescoProduct other) {
            if (other == null) return 1;

            int result = this.Name.CompareTo(other.Name);
            if (result != 0) return result;

            result = this.Price.CompareTo(other.Price);
            return result;
        }

        /// <summary>
        /// Always builds a TescoProductBase, even when called on a derived type, so any extra state
        /// of the derived type is dropped. The arrays are not carried over.
        /// </summary>
        public ITescoProduct Clone() {
            return new TescoProductBase(this);
        }

        /// <summary>
        /// Maps each scalar field onto the web service Product type and returns it typed as object,
        /// so callers must cast. Ingredients and Nutrients are left unset on the result.
        /// </summary>
        public object ToProduct() {
            return new Product {
                Name = Name,
                ProductId = ProductId,
                BaseProductId = BaseProductId,
                EANBarcode = EANBarcode,
                ProductType = ProductType,
                Price = Price,
                UnitPrice = UnitPrice,
                UnitType = UnitType,
                PriceDescription = PriceDescription,
                Quantity = Quantity,
                NewQuantity = NewQuantity,
                NoteForPersonalShopper = NoteForPersonalShopper,
                SubstitutionNote = SubstitutionNote,
                ImagePath = ImagePath,
                OfferPromotion = OfferPromotion,
                OfferValidity = OfferValidity,
                OfferLabelImagePath = OfferLabelImagePath,
                Rating = Rating,
                ExtendedDescription = ExtendedDescription,
                CookingAndUsage = CookingAndUsage,
                StorageInfo = StorageInfo,
                MaximumPurchaseQuantity = MaximumPurchaseQuantity,
                CheaperAlternativeProductId = CheaperAlternativeProductId,
                HealthierAlternativeProductId = HealthierAlternativeProductId,

                RDA_Calories_Count = RDA_Calories_Count,
                RDA_Calories_Percent = RDA_Calories_Percent,
                RDA_Sugar_Grammes = RDA_Sugar_Grammes,
                RDA_Sugar_Percent = RDA_Sugar_Percent,
                RDA_Fat_Grammes = RDA_Fat_Grammes,
                RDA_Fat_Percent = RDA_Fat_Percent,
                RDA_Saturates_Grammes = RDA_Saturates_Grammes,
                RDA_Saturates_Percent = RDA_Saturates_Percent,
                RDA_Salt_Grammes = RDA_Salt_Grammes,
                RDA_Salt_Percent = RDA_Salt_Percent,
            };
        }

        #region Bindable Quantity Special Case

        /// <summary>
        /// The getter returns Quantity, but the setter writes NewQuantity. For example, with
        /// Quantity 1, setting this to 3 makes NewQuantity 3 while reads still return 1. No change
        /// notification is raised for either property.
        /// </summary>
        public virtual double BindableQuantity {
            get { return Quantity; }
            set { NewQuantity = value; }
        }

        #endregion
    }
}
