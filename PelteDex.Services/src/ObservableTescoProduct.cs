/*
 * Wraps the product data held by TescoProductBase so that a data-bound view hears of every change.
 * Each property hides the base property with new, forwards reads and writes to it, and raises
 * PropertyChanged after each write. Values come in through the parameterless constructor, which
 * empties every text field and zeroes every number, or through the copy constructor, which Clone
 * also uses. Products sort by Name and then by Price, print as name and id, and serialize to an
 * item element holding id, quantity and price. Every notification goes through OnPropertyChanged,
 * so a new property must call it with its exact name for bindings to refresh.
 */
using System;
using System.Xml.Linq;

using PelteDex.Core.TescoSecureEndpoint;
using Galrador;

namespace PelteDex.Services
{
    /// <summary>
    /// The properties below hide the base members rather than override them. A write made through a
    /// TescoProductBase-typed reference therefore goes straight to the base property and raises no
    /// PropertyChanged; only writes through this type notify.
    /// </summary>
    public class ObservableTescoProduct : TescoProductBase, PelteDex.Shared.ITescoProduct, PelteDex.Shared.IPelteDexSerializable
    {
        #region Constructor(s)
        /// <summary>
        /// Sets every string to empty rather than leaving it null, so ToString, ToXElement and the
        /// name comparison can run on a fresh instance. Ingredients, Nutrients and BindableQuantity
        /// keep whatever the base class gives them. Each assignment goes through a notifying
        /// setter, but no handler can be attached yet, so nothing is delivered.
        /// </summary>
        public ObservableTescoProduct()
        {
            Name = String.Empty;
            ProductId = String.Empty;
            BaseProductId = String.Empty;
            EANBarcode = String.Empty;
            ProductType = String.Empty;
            Price = 0;
            UnitPrice = 0;
            UnitType = String.Empty;
            PriceDescription = String.Empty;
            Quantity = 0;
            NewQuantity = 0;
            NoteForPersonalShopper = String.Empty;
            SubstitutionNote = String.Empty;
            ImagePath = String.Empty;
            OfferPromotion = String.Empty;
            OfferValidity = String.Empty;
            OfferLabelImagePath = String.Empty;
            Rating = 0;
            ExtendedDescription = String.Empty;
            CookingAndUsage = String.Empty;
            StorageInfo = String.Empty;
            MaximumPurchaseQuantity = String.Empty;
            CheaperAlternativeProductId = String.Empty;
            HealthierAlternativeProductId = String.Empty;
            RDA_Calories_Count = 0;
            RDA_Calories_Percent = 0;
            RDA_Sugar_Grammes = 0;
            RDA_Sugar_Percent = 0;
            RDA_Fat_Grammes = 0;
            RDA_Fat_Percent = 0;
            RDA_Saturates_Grammes = 0;
            RDA_Saturates_Percent = 0;
            RDA_Salt_Grammes = 0;
            RDA_Salt_Percent = 0;

        }

        /// <summary>
        /// Copies each scalar field from product, so a null product throws NullReferenceException
        /// on the first read. Ingredients, Nutrients and BindableQuantity are not assigned here, so
        /// a copy made by this constructor or by Clone keeps whatever the base class gives them.
        /// </summary>
        public ObservableTescoProduct(PelteDex.Shared.ITescoProduct product)
        {
            Name = product.Name;
            ProductId = product.ProductId;
            BaseProductId = product.BaseProductId;
            EANBarcode = product.EANBarcode;
            ProductType = product.ProductType;
            Price = product.Price;
            UnitPrice = product.UnitPrice;
            UnitType = product.UnitType;
            PriceDescription = product.PriceDescription;
            Quantity = product.Quantity;
            NewQuantity = product.NewQuantity;
            NoteForPersonalShopper = product.NoteForPersonalShopper;
            SubstitutionNote = product.SubstitutionNote;
            ImagePath = product.ImagePath;
            OfferPromotion = product.OfferPromotion;
            OfferValidity = product.OfferValidity;
            OfferLabelImagePath = product.OfferLabelImagePath;
            Rating = product.Rating;
            ExtendedDescription = product.ExtendedDescription;
            CookingAndUsage = product.CookingAndUsage;
            StorageInfo = product.StorageInfo;
            MaximumPurchaseQuantity = product.MaximumPurchaseQuantity;
            CheaperAlternativeProductId = product.CheaperAlternativeProductId;
            HealthierAlternativeProductId = product.HealthierAlternativeProductId;
            RDA_Calories_Count = product.RDA_Calories_Count;
            RDA_Calories_Percent = product.RDA_Calories_Percent;
            RDA_Sugar_Grammes = product.RDA_Sugar_Grammes;
            RDA_Sugar_Percent = product.RDA_Sugar_Percent;
            RDA_Fat_Grammes = product.RDA_Fat_Grammes;
            RDA_Fat_Percent = product.RDA_Fat_Percent;
            RDA_Saturates_Grammes = product.RDA_Saturates_Grammes;
            RDA_Saturates_Percent = product.RDA_Saturates_Percent;
            RDA_Salt_Grammes = product.RDA_Salt_Grammes;
            RDA_Salt_Percent = product.RDA_Salt_Percent;
        }
        #endregion // Constructor(s)

        #region TescoProductBase Members (All Settable for Serialization)
        #region ITescoProduct Members
        /// <summary>
        /// Every property in this region follows the same pattern: it stores in the base property
        /// first and then notifies, so a handler that reads the property back sees the new value.
        /// The notification fires even when the value has not changed.
        /// </summary>
        public new string Name
        {
            get { return base.Name; }
            set { base.Name = value; OnPropertyChanged("Name"); }
        }

        public new string ProductId
        {
            get { return base.ProductId; }
            set { base.ProductId = value; OnPropertyChanged("ProductId"); }
        }

        public new string BaseProductId
        {
            get { return base.BaseProductId; }
            set { base.BaseProductId = value; OnPropertyChanged("BaseProductId"); }
        }

        public new string EANBarcode
        {
            get { return base.EANBarcode; }
            set { base.EANBarcode = value; OnPropertyChanged("EANBarcode"); }
        }

        public new string ProductType
        {
            get { return base.ProductType; }
            set { base.ProductType = value; OnPropertyChanged("ProductType"); }
        }

        public new double Price
        {
            get { return base.Price; }
            set { base.Price = value; OnPropertyChanged("Price"); }
        }

        public new double UnitPrice
        {
            get { return base.UnitPrice; }
            set { base.UnitPrice = value; OnPropertyChanged("UnitPrice"); }
        }

        public new string UnitType
        {
            get { return base.UnitType; }
            set { base.UnitType = value; OnPropertyChanged("UnitType"); }
        }

        public new string PriceDescription
        {
            get { return base.PriceDescription; }
            set { base.PriceDescription = value; OnPropertyChanged("PriceDescription"); }
        }

        /// <summary>
        /// Quantity is the value that ToXElement writes out. NewQuantity and BindableQuantity are
        /// separate base values that this class only stores and notifies on.
        /// </summary>
        public new double Quantity
        {
            get { return base.Quantity; }
            set { base.Quantity = value; OnPropertyChanged("Quantity"); }
        }

        public new double NewQuantity
        {
            get { return base.NewQuantity; }
            set { base.NewQuantity = value; OnPropertyChanged("NewQuantity"); }
        }

        public new string NoteForPersonalShopper
        {
            get { return base.NoteForPersonalShopper; }
            set { base.NoteForPersonalShopper = value; OnPropertyChanged("NoteForPersonalShopper"); }
        }

        public new string SubstitutionNote
        {
            get { return base.SubstitutionNote; }
            set { base.SubstitutionNote = value; OnPropertyChanged("SubstitutionNote"); }
        }

        public new string ImagePath
        {
            get { return base.ImagePath; }
            set { base.ImagePath = value; OnPropertyChanged("ImagePath"); }
        }

        public new string OfferPromotion
        {
            get { return base.OfferPromotion; }
            set { base.OfferPromotion = value; OnPropertyChanged("OfferPromotion"); }
        }

        public new string OfferValidity
        {
            get { return base.OfferValidity; }
            set { base.OfferValidity = value; OnPropertyChanged("OfferValidity"); }
        }

        public new string OfferLabelImagePath
        {
            get { return base.OfferLabelImagePath; }
            set { base.OfferLabelImagePath = value; OnPropertyChanged("OfferLabelImagePath"); }
        }

        public new float Rating
        {
            get { return base.Rating; }
            set { base.Rating = value; OnPropertyChanged("Rating"); }
        }

        public new string ExtendedDescription
        {
            get { return base.ExtendedDescription; }
            set { base.ExtendedDescription = value; OnPropertyChanged("ExtendedDescription"); }
        }

        public new string CookingAndUsage
        {
            get { return base.CookingAndUsage; }
            set { base.CookingAndUsage = value; OnPropertyChanged("CookingAndUsage"); }
        }

        public new string StorageInfo
        {
            get { return base.StorageInfo; }
            set { base.StorageInfo = value; OnPropertyChanged("StorageInfo"); }
        }

        /// <summary>
        /// Held as text rather than a number, so a caller must parse it before doing any
        /// arithmetic.
        /// </summary>
        public new string MaximumPurchaseQuantity
        {
            get { return base.MaximumPurchaseQuantity; }
            set { base.MaximumPurchaseQuantity = value; OnPropertyChanged("MaximumPurchaseQuantity"); }
        }

        public new string CheaperAlternativeProductId
        {
            get { return base.CheaperAlternativeProductId; }
            set { base.CheaperAlternativeProductId = value; OnPropertyChanged("CheaperAlternativeProductId"); }
        }

        public new string HealthierAlternativeProductId
        {
            get { return base.HealthierAlternativeProductId; }
            set { base.HealthierAlternativeProductId = value; OnPropertyChanged("HealthierAlternativeProductId"); }
        }

        /// <summary>
        /// The RDA values mix int counts and percentages with float gram amounts. Because the
        /// percentages are int, a value such as 12.5 cannot be held.
        /// </summary>
        public new int RDA_Calories_Count
        {
            get { return base.RDA_Calories_Count; }
            set { base.RDA_Calories_Count = value; OnPropertyChanged("RDA_Calories_Count"); }
        }

        public new int RDA_Calories_Percent
        {
            get { return base.RDA_Calories_Percent; }
            set { base.RDA_Calories_Percent = value; OnPropertyChanged("RDA_Calories_Percent"); }
        }

        public new float RDA_Sugar_Grammes
        {
            get { return base.RDA_Sugar_Grammes; }
            set { base.RDA_Sugar_Grammes = value; OnPropertyChanged("RDA_Sugar_Grammes"); }
        }

        public new int RDA_Sugar_Percent
        {
            get { return base.RDA_Sugar_Percent; }
            set { base.RDA_Sugar_Percent = value; OnPropertyChanged("RDA_Sugar_Percent"); }
        }

        public new float RDA_Fat_Grammes
        {
            get { return base.RDA_Fat_Grammes; }
            set { base.RDA_Fat_Grammes = value; OnPropertyChanged("RDA_Fat_Grammes"); }
        }

        public new int RDA_Fat_Percent
        {
            get { return base.RDA_Fat_Percent; }
            set { base.RDA_Fat_Percent = value; OnPropertyChanged("RDA_Fat_Percent"); }
        }

        public new float RDA_Saturates_Grammes
        {
            get { return base.RDA_Saturates_Grammes; }
            set { base.RDA_Saturates_Grammes = value; OnPropertyChanged("RDA_Saturates_Grammes"); }
        }

        public new int RDA_Saturates_Percent
        {
            get { return base.RDA_Saturates_Percent; }
            set { base.RDA_Saturates_Percent = value; OnPropertyChanged("RDA_Saturates_Percent"); }
        }

        public new float RDA_Salt_Grammes
        {
            get { return base.RDA_Salt_Grammes; }
            set { base.RDA_Salt_Grammes = value; OnPropertyChanged("RDA_Salt_Grammes"); }
        }

        public new int RDA_Salt_Percent
        {
            get { return base.RDA_Salt_Percent; }
            set { base.RDA_Salt_Percent = value; OnPropertyChanged("RDA_Salt_Percent"); }
        }

        /// <summary>
        /// Only replacing the whole array raises a notification. Changing an element in place does
        /// not, so a bound view refreshes only after the array is reassigned.
        /// </summary>
        public new Ingredient[] Ingredients
        {
            get { return base.Ingredients; }
            set { base.Ingredients = value; OnPropertyChanged("Ingredients"); }
        }

        public new PelteDex.Core.TescoSecureEndpoint.Nutrition[] Nutrients
        {
            get { return base.Nutrients; }
            set { base.Nutrients = value; OnPropertyChanged("Nutrients"); }
        }
        #endregion // ITescoProduct Members


        /// <summary>
        /// Sits outside the ITescoProduct region and is set by neither constructor, so it starts at
        /// whatever value the base class gives it.
        /// </summary>
        public new double BindableQuantity
        {
            get { return base.BindableQuantity; }
            set { base.BindableQuantity = value; OnPropertyChanged("BindableQuantity"); }
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Handlers run synchronously on the thread that performs the property write.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when at least one handler is attached. It is virtual, so a
        /// subclass can extend it but must call this version for the handlers to run.
        /// </summary>
        protected virtual void OnPropertyChanged(string strPropertyName)
        {
            if (null != PropertyChanged)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(strPropertyName));
        }


        #endregion
        #endregion // TescoProductBase Members (All Settable for Serialization)

        #region object Overrides
        /// <summary>
        /// Gives text such as "Semi Skimmed Milk (12345)". String.Format writes a null Name or
        /// ProductId as empty text, so this does not throw on those.
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0} ({1})", Name, ProductId);
        }
        #endregion // object Overrides

        /// <summary>
        /// Builds one basket line. The id is passed through Galrador.HtmlUtils.HtmlEncode, while LINQ
        /// to XML writes Quantity and Price in invariant XML form, so Quantity 2 and Price 1.5 give
        /// quantity 2 and price 1.5 whatever the current culture. A null ProductId throws at the
        /// ToString call.
        /// </summary>
        public XElement ToXElement()
        {
            XElement element = new XElement("item",
                                    new XElement("id", Galrador.HtmlUtils.HtmlEncode(ProductId.ToString())),
                                    new XElement("quantity", Quantity),
                                    new XElement("price", Price));
            return element;
        }

        /// <summary>
        /// Returns 1 when obj is null or is not an ITescoProduct, so such values sort before this
        /// product. Otherwise it hands the comparison to the typed overload below.
        /// </summary>
        public int CompareTo(object obj)
        {
            var product = obj as PelteDex.Shared.ITescoProduct;
            if(product == null) return 1;
            return CompareTo(product);
        }

        /// <summary>
        /// Orders by Name using the culture-sensitive String.CompareTo and looks at Price only when
        /// the names are equal. "Apples" against "Bananas" gives a negative result, while two
        /// "Apples" priced 1.20 and 0.99 give a positive one. A null other counts as smaller, and a
        /// null Name on this instance throws.
        /// </summary>
        public int CompareTo(PelteDex.Shared.ITescoProduct other)
        {
            if(other == null) return 1;
            int nameCompare = Name.CompareTo(other.Name);
            if(nameCompare != 0) return nameCompare;
            return Price.CompareTo(other.Price);
        }

        /// <summary>
        /// Returns a new ObservableTescoProduct built by the copy constructor, so the copy carries
        /// none of this instance's PropertyChanged handlers.
        /// </summary>
        public PelteDex.Shared.ITescoProduct Clone()
        {
            return new ObservableTescoProduct(this);
        }
    }
}
