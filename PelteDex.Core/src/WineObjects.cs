/*
 * Models a wine record with its categories, suppliers, pairings and images, and moves it to and
 * from a "wine" XML element. ToXElement writes the scalar fields, then four list containers, then
 * the region. FromXElement reads the same element names back: a missing scalar element fails the
 * whole wine, while a bad list entry is logged and skipped on its own. Clone rebuilds the wine
 * through the full constructor and then clones each list item, and WinePairing wraps such a clone
 * through the protected copy constructor. WineBase.CompareTo and WineComparer both order wines by
 * name without regard to case.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using PelteDex.Shared;
using Galrador;
using System.Windows;

namespace PelteDex.Core
{
    /// <summary>
    /// Initialises a new instance of a wine with generated GUID identifier.
    /// </summary>
    public class WineBase : IWine, IPelteDexSerializable
    {
        /// <summary>
        /// RowIndex is neither written to nor read from XML, and Clone leaves it at zero on the
        /// copy.
        /// </summary>
        public virtual int RowIndex { get; set; }
        public virtual string WineID { get; set; }

        #region ISuppliedItem Members

        /// <summary>
        /// Alias for WineID; setting either one changes the value both return.
        /// </summary>
        public string ItemID { get { return WineID; } set { WineID = value; } }
        public PairingTypes ItemType { get { return PairingTypes.Wine; } }
        public virtual string Name { get; set; }
        public virtual IList<ISupplier> Suppliers { get; set; }
        public virtual IList<IWineImage> Images { get; set; }

        #endregion ISuppliedItem Members

        //----------------------

        #region Instance Properties

        public virtual string Style { get; set; }
        public virtual WineTypes Type { get; set; }
        public virtual IWineRegion Region { get; set; }
        public virtual string Country { get; set; }
        public virtual string HowToServe { get; set; }
        public virtual string Notes { get; set; }
        public virtual double BottleSize { get; set; }
        public virtual double BottleCost { get; set; }
        public virtual double StockQuantity { get; set; }
        public virtual IList<IAssignedRecipeCategory> Categories { get; set; }
        public virtual IList<IDbPairing> Pairings { get; set; }
        public virtual int Rating { get; set; }
        public virtual bool IsRated { get; set; }
        public virtual WineAttributes Attributes { get; set; }
        public virtual string BestWith { get; set; }
        public virtual DateTime DrinkFrom { get; set; }
        public virtual DateTime DrinkTo { get; set; }
        public virtual DateTime Vintage { get; set; }
        public virtual double Servings { get; set; }
        public virtual WineTemperature Temperature { get; set; }
        public virtual string Icon { get; set; }
        /// <summary>
        /// Last modified
        /// </summary>
        public virtual DateTime LastModified { get; set; }
        /// <summary>
        /// Created
        /// </summary>
        public virtual DateTime Created { get; set; }
        public virtual string Url { get; set; }

        #endregion Instance Properties

        /// <summary>
        /// Gives every property a default, so ToXElement finds empty strings and empty lists rather
        /// than null. Region is the one reference left null, and ToXElement handles that by writing
        /// an empty region element.
        /// </summary>
        public WineBase()
        {
            WineID = Utils.GenID(true);
            Name = String.Empty;
            Attributes = WineAttributes.None;
            BestWith = String.Empty;
            BottleCost = 0.0;
            BottleSize = 750;
            Categories = new List<IAssignedRecipeCategory>();
            Images = new List<IWineImage>();
            Country = String.Empty;
            DrinkFrom = DateTime.Now;
            DrinkTo = DateTime.Now;
            HowToServe = String.Empty;
            Icon = "wine";
            IsRated = false;
            Rating = 3;
            LastModified = DateTime.Now;
            Created = DateTime.Now;
            Notes = String.Empty;
            Pairings = new List<IDbPairing>();
            Suppliers = new List<ISupplier>();
            Servings = 1;
            StockQuantity = 1;
            Temperature = WineTemperature.RoomTemperature;
            Type = WineTypes.Wine;
            Style = String.Empty;
            Url = String.Empty;
            Vintage = DateTime.Now;
        }

        /// <summary>
        /// Chains to the default constructor first and then overwrites every scalar. Categories,
        /// Images and Suppliers are replaced with fresh empty lists, and Pairings keeps the empty
        /// list from this(), so list items must be added afterwards, as Clone does.
        /// </summary>
        public WineBase(string wineId, string name, WineAttributes attributes, string bestWith, double bottleSize, double bottleCost, double quantity, DateTime drinkFrom, DateTime drinkTo, DateTime vintage, string howToServe, double servings, int rating, WineTemperature temperature, string icon, DateTime created, DateTime lastModified, string notes, IWineRegion region, string country, string style, string url, bool isRated, WineTypes type)
            : this()
        {
            WineID = wineId;
            Name = name;
            Attributes = attributes;
            BestWith = bestWith;
            BottleCost = bottleCost;
            BottleSize = bottleSize;
            Categories = new List<IAssignedRecipeCategory>();
            Images = new List<IWineImage>();
            Country = country;
            DrinkFrom = drinkFrom;
            DrinkTo = drinkTo;
            Vintage = vintage;
            HowToServe = howToServe;
            Icon = icon;
            IsRated = isRated;
            Rating = rating;
            Region = region;
            Servings = servings;
            LastModified = lastModified;
            Created = created;
            Notes = notes;
            StockQuantity = quantity;
            Suppliers = new List<ISupplier>();
            Temperature = temperature;
            Style = style;
            Url = url;
            Type = type;
        }

        /// <summary>
        /// Copies the scalars and Region from another wine. Categories becomes a new list that
        /// holds the same category objects, so the lists are separate but their items are shared.
        /// Suppliers, Images and Pairings keep the empty lists from this(), and RowIndex is not
        /// copied. A null wine.Categories makes the List constructor throw ArgumentNullException.
        /// </summary>
        protected WineBase(IWine wine)
            : this()
        {
            WineID = wine.WineID;
            Name = wine.Name;
            Attributes = wine.Attributes;
            BestWith = wine.BestWith;
            BottleCost = wine.BottleCost;
            BottleSize = wine.BottleSize;
            Country = wine.Country;
            Categories = new List<IAssignedRecipeCategory>(wine.Categories);
            DrinkFrom = wine.DrinkFrom;
            DrinkTo = wine.DrinkTo;
            Vintage = wine.Vintage;
            HowToServe = wine.HowToServe;
            Icon = wine.Icon;
            IsRated = wine.IsRated;
            Rating = wine.Rating;
            Servings = wine.Servings;
            LastModified = wine.LastModified;
            Created = wine.Created;
            Notes = wine.Notes;
            Region = wine.Region;
            StockQuantity = wine.StockQuantity;
            Temperature = wine.Temperature;
            Style = wine.Style;
            Url = wine.Url;
            Type = wine.Type;
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Because the full constructor starts with empty lists, this adds a Clone of each
        /// category, supplier, pairing and image, so the two wines share no list and no list item.
        /// RowIndex is not passed and stays 0 on the copy. Region is passed as the same reference
        /// and is not cloned.
        /// </summary>
        public virtual IWine Clone()
        {
            #region Clone

            //Ensure all the lists are cloned, note that we create a new wine to do this, as otherwise the returned type would need to be better abstracted
            // to limit it to IWine only, as the parent type might be RecipeBase, and therefore need to know how to clone RecipeBase.
            IWine wine = new WineBase(WineID, Name, Attributes, BestWith, BottleSize, BottleCost, StockQuantity, DrinkFrom, DrinkTo, Vintage, HowToServe, Servings, Rating, Temperature, Icon, Created, LastModified, Notes, Region, Country, Style, Url, IsRated, Type);
            //Clone categories
            foreach (IAssignedRecipeCategory c in Categories)
                wine.Categories.Add(c.Clone());
            //Clone suppliers
            foreach (ISupplier s in Suppliers)
                wine.Suppliers.Add(s.Clone());
            //Explicitly clone winepairings
            foreach (IDbPairing w in Pairings)
                wine.Pairings.Add(w.Clone());
            //Explicitly clone images
            foreach (IWineImage i in Images)
                wine.Images.Add((IWineImage)i.Clone());
            #endregion
            return wine;
        }

        /// <summary>
        /// Deserialise to new instance.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static WineBase FromXElement(XElement element)
        {
            #region Deserialise

            // Any exception while reading the scalars, including a NullReferenceException from a
            // missing element, is replaced by PelteDexException("Invalid wine"), and the original
            // exception is discarded.
            try
            {
                // bottlesize, bottlecost and stockquantity are parsed with the invariant culture
                // to match how XElement writes doubles; servings, rating and the dates use the
                // current culture. Dates were written in UTC with the "R" pattern, e.g. "Sun, 15
                // Jun 2008 21:15:07 GMT", and parsing that GMT form returns local time. type is
                // matched by enum name ignoring case; attributes and temperature are read as
                // integer values.
                WineBase wine = new WineBase
                {
                    WineID = HtmlUtils.HtmlDecode(element.Element("id").Value),
                    Name = HtmlUtils.HtmlDecode(element.Element("name").Value),
                    Attributes = (WineAttributes)Convert.ToInt32(element.Element("attributes").Value),
                    BestWith = HtmlUtils.HtmlDecode(element.Element("bestwith").Value),
                    BottleSize = Convert.ToDouble(element.Element("bottlesize").Value, CultureInfo.InvariantCulture),
                    BottleCost = Convert.ToDouble(element.Element("bottlecost").Value, CultureInfo.InvariantCulture),
                    Country = HtmlUtils.HtmlDecode(element.Element("country").Value),
                    DrinkFrom = Convert.ToDateTime(element.Element("drinkfrom").Value),
                    DrinkTo = Convert.ToDateTime(element.Element("drinkto").Value),
                    Vintage = Convert.ToDateTime(element.Element("vintage").Value),
                    HowToServe = HtmlUtils.HtmlDecode(element.Element("howtoserve").Value),
                    Icon = HtmlUtils.HtmlDecode(element.Element("icon").Value),
                    IsRated = Convert.ToBoolean(element.Element("israted").Value),
                    Rating = Int32.Parse(element.Element("rating").Value),
                    Servings = Convert.ToDouble(element.Element("servings").Value),
                    LastModified = DateTime.Parse(element.Element("lastmod").Value),
                    Created = DateTime.Parse(element.Element("created").Value),
                    Notes = HtmlUtils.HtmlDecode(element.Element("notes").Value),
                    StockQuantity = Convert.ToDouble(element.Element("stockquantity").Value, CultureInfo.InvariantCulture),
                    Region = WineRegionBase.FromXElement(element.Element("region")),
                    Temperature = (WineTemperature)Convert.ToInt32(element.Element("temperature").Value),
                    Style = HtmlUtils.HtmlDecode(element.Element("style").Value),
                    Type = (WineTypes)Enum.Parse(typeof(WineTypes), element.Element("type").Value, true),
                    Url = HtmlUtils.HtmlDecode(element.Element("url").Value)
                };

                // A missing categories container is replaced by an empty element, so the loop runs
                // zero times. Each category has its own try, so one bad entry is logged and
                // skipped instead of failing the whole wine.
                var categories = element.Element("categories") ?? new XElement("categories");
                var catelements = categories.Elements("category");
                if (catelements.Any())
                    foreach (XElement cat in catelements)
                    {
                        try
                        {
                            wine.Categories.Add(new AssignedRecipeCategoryBase((new RecipeCategoryBase(cat))));
                        }
                        catch
                        {
                            Console.WriteLine("Invalid category in {0}", wine.Name);
                        }
                    }

                // Suppliers follow the same pattern: a missing container yields no suppliers, and
                // an invalid supplier is logged and left out.
                var suppliers = element.Element("suppliers") ?? new XElement("suppliers");
                var subelements = suppliers.Elements("supplier");
                if (subelements.Any())
                    foreach (XElement sup in subelements)
                    {
                        try
                        {
                            wine.Suppliers.Add(SupplierBase.FromXElement(sup));
                        }
                        catch
                        {
                            Console.WriteLine("Invalid supplier in {0}", wine.Name);
                        }
                    }

                // Each pairing keeps only its id; the recipe or wine it refers to is not loaded
                // here. An unknown type name throws in Enum.Parse and is logged. A valid
                // PairingTypes value other than Recipe or Wine falls through the switch and is
                // dropped without a message.
                var pairings = element.Element("pairings") ?? new XElement("pairings");
                foreach (XElement pair in pairings.Elements("pairing"))
                {
                    try
                    {
                        PairingTypes _type = (PairingTypes)Enum.Parse(typeof(PairingTypes), pair.Element("type").Value, true);
                        string _id = pair.Element("id").Value;
                        switch (_type)
                        {
                            case PairingTypes.Recipe:
                                wine.Pairings.Add(new RecipePairing { ItemID = _id });
                                break;

                            case PairingTypes.Wine:
                                wine.Pairings.Add(new WinePairing() { ItemID = _id });
                                break;
                        }
                    }
                    catch
                    {
                        Console.WriteLine("Invalid pairing in {0}", wine.Name);
                    }
                }

                // Images come from wineimage children, and an image that fails is logged and
                // skipped like the other list entries.
                var images = element.Element("images") ?? new XElement("images");
                var imageelements = images.Elements("wineimage");
                if (imageelements.Any())
                    foreach (XElement z in imageelements)
                    {
                        try
                        {
                            wine.Images.Add(new WineImageBase(z));
                        }
                        catch
                        {
                            Console.WriteLine("Invalid category in {0}", wine.Name);
                        }
                    }

                return wine;
            }
            catch
            {
                throw new PelteDexException("Invalid wine");
            }

            #endregion Deserialise
        }

        /// <summary>
        /// Each list container is built first, so a child that cannot be serialised is logged and
        /// left out without stopping the export. The wine element is then assembled with the
        /// element names that FromXElement reads.
        /// </summary>
        public virtual XElement ToXElement()
        {
            // Serialise
            #region Serialise
            XElement _categories = new XElement("categories");
            foreach (var cat in Categories)
            {
                try
                {
                    // A category that does not implement IPelteDexSerializable throws
                    // InvalidCastException here; the catch only logs it, and that category is
                    // missing from the output.
                    _categories.Add(((IPelteDexSerializable)cat).ToXElement());
                }
                catch (Exception e) { Console.WriteLine("Error exporting category: {0}", e.Message); }
            }

            XElement _suppliers = new XElement("suppliers");
            foreach (var sup in Suppliers)
            {
                try
                {
                    _suppliers.Add(((IPelteDexSerializable)sup).ToXElement());
                }
                catch (Exception e) { Console.WriteLine("Error exporting supplier: {0}", e.Message); }
            }

            XElement _pairings = new XElement("pairings");
            foreach (var rec in Pairings)
            {
                try
                {
                    _pairings.Add(((IPelteDexSerializable)rec).ToXElement());
                }
                catch (Exception e) { Console.WriteLine("Error exporting pairing: {0}", e.Message); }
            }

            XElement _images = new XElement("images");
            foreach (var img in Images)
            {
                try
                {
                    // Images are cast to the concrete WineImageBase, so any other IWineImage
                    // implementation fails the cast and is skipped.
                    _images.Add(((WineImageBase)img).ToXElement(true));
                }
                catch (Exception e) { Console.WriteLine("Error exporting image: {0}", e.Message); }
            }

            // Doubles and the bool are passed as objects, and XElement writes them in invariant
            // form, e.g. a BottleSize of 750 becomes "750" and IsRated becomes "false". Rating and
            // Servings instead go through ToString() in the current culture. Dates are converted
            // to UTC and then formatted with "R". The type element holds the enum name; attributes
            // and temperature hold integer values.
            XElement _element = new XElement("wine",
                    new XElement("id", HtmlUtils.HtmlEncode(WineID.ToString())),
                    new XElement("name", HtmlUtils.HtmlEncode(Name)),
                    new XElement("attributes", (int)Attributes),
                    new XElement("bestwith", HtmlUtils.HtmlEncode(BestWith)),
                    new XElement("bottlesize", BottleSize),
                    new XElement("bottlecost", BottleCost),
                    new XElement("country", HtmlUtils.HtmlEncode(Country)),
                    new XElement("drinkfrom", DrinkFrom.ToUniversalTime().ToString("R")),
                    new XElement("drinkto", DrinkTo.ToUniversalTime().ToString("R")),
                    new XElement("vintage", Vintage.ToUniversalTime().ToString("R")),
                    new XElement("howtoserve", HtmlUtils.HtmlEncode(HowToServe)),
                    new XElement("icon", HtmlUtils.HtmlEncode(Icon)),
                    new XElement("israted", IsRated),
                    new XElement("rating", HtmlUtils.HtmlEncode(Rating.ToString())),
                    new XElement("servings", HtmlUtils.HtmlEncode(Servings.ToString())),
                    new XElement("created", Created.ToUniversalTime().ToString("R")),
                    new XElement("lastmod", LastModified.ToUniversalTime().ToString("R")),
                    new XElement("notes", HtmlUtils.HtmlEncode(Notes)),
                    new XElement("stockquantity", StockQuantity),
                    new XElement("temperature", (int)Temperature),
                    new XElement("style", HtmlUtils.HtmlEncode(Style)),
                    new XElement("type", HtmlUtils.HtmlEncode(Type.ToString())),
                    new XElement("url", HtmlUtils.HtmlEncode(Url)),
                    _categories,
                    _suppliers,
                    _pairings,
                    _images);

            // A null Region is written as an empty region element; otherwise the region's own
            // element is nested inside a region element.
            if (Region == null)
                _element.Add(new XElement("region", String.Empty));
            else
                _element.Add(new XElement("region", ((IPelteDexSerializable)Region).ToXElement()));

            return _element;

            #endregion Serialise
        }

        #region IComparable Implementation

        /// <summary>
        /// Orders by name lower-cased with the invariant culture, e.g. "Merlot" before "rioja". A
        /// null or non-IWine argument returns 1. When the names are equal, hash codes decide, so
        /// the same instance gives 0 and two different wines with one name usually get a non-zero
        /// order. A null Name on either side throws NullReferenceException.
        /// </summary>
        public int CompareTo(object obj)
        {
            var wine = obj as IWine;
            if (wine == null)
            {
                return 1;
            }

            int temp = Name.ToLower(CultureInfo.InvariantCulture).CompareTo(wine.Name.ToLower(CultureInfo.InvariantCulture));
            if (temp != 0)
            {
                return temp;
            }
            else
            {
                var tempObj = GetHashCode().CompareTo(obj.GetHashCode());
                return tempObj;
            }
        }

        public int CompareTo(IWine other)
        {
            if (other == null)
            {
                return 1;
            }

            int temp = Name.ToLower(CultureInfo.InvariantCulture).CompareTo(other.Name.ToLower(CultureInfo.InvariantCulture));
            if (temp != 0)
            {
                return temp;
            }
            else
            {
                var tempObj = GetHashCode().CompareTo(other.GetHashCode());
                return tempObj;
            }
        }

        #endregion IComparable Implementation
    }

    public class WineComparer : IComparer<IWine>
    {
        #region IComparer Members

        /// <summary>
        /// When both wines are present, names are compared case-insensitively with the invariant
        /// culture. Nulls sort last: Compare(null, wine) is 1, Compare(wine, null) is -1, and two
        /// nulls are equal. The final -1 is reached only after String.Compare has thrown and its
        /// message has been logged.
        /// </summary>
        public int Compare(IWine x, IWine y)
        {
            if (x != null && y != null)
            {
                try
                {
                    return String.Compare(x.Name, y.Name, true, CultureInfo.InvariantCulture);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }
            if (x == null)
                return y == null ? 0 : 1;
            if (y == null)
                return -1;
            return -1;
        }

        #endregion IComparer Members
    }

    /// <summary>
    /// Used to provide a pairing option, using a wine as the base
    /// </summary>
    public class WinePairing : WineBase, IDbPairing
    {
        /// <summary>
        /// Hides the inherited ItemID and ItemType with the same behaviour: ItemID aliases WineID,
        /// and ItemType is fixed to Wine.
        /// </summary>
        public new string ItemID { get { return WineID; } set { WineID = value; } }
        public new PairingTypes ItemType { get { return PairingTypes.Wine; } }

        #region Constructors

        public WinePairing()
            : base()
        { }

        public WinePairing(IWine wine)
            : base(wine)
        {

        }

        #endregion Constructors

        /// <summary>
        /// Hides WineBase.Clone, so this method runs only when called through a WinePairing
        /// reference; through IWine the base Clone runs and returns a plain WineBase. base.Clone
        /// deep-copies the lists, but the protected copy constructor then keeps only the scalars,
        /// Region and a new Categories list. The pairing returned therefore has empty Suppliers,
        /// Images and Pairings.
        /// </summary>
        public new IDbPairing Clone()
        {
            IWine w = base.Clone();
            return new WinePairing(w);
        }
    }
}
