/*
 * Models a supplier's contact details and the recipes and wines it supplies, and converts it to
 * and from a supplier element. The parameterless constructor fills every string with empty text;
 * the field constructor and the protected copy constructor start from it, and Clone goes through
 * the copy constructor. FromXElement needs all eleven text children and rebuilds supplied items as
 * bare recipes or wines holding only an item ID, reading the layout ToXElement writes. Suppliers
 * compare by company name, ignoring case, in both CompareTo overloads and in SupplierComparer.
 */
namespace PelteDex.Core
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Xml.Linq;
    using Galrador;
    using PelteDex.Core.BLL;
    using PelteDex.Shared;
    
    public class SupplierBase:ISupplier, IDbItem, IPelteDexSerializable
    {
        public virtual string SupplierID { get; set; }

        public virtual int RowIndex { get; set; }

        public virtual string Company { get; set; }

		public virtual string Address1 { get; set; }

		public virtual string Address2 { get; set; }

		public virtual string City { get; set; }

		public virtual string PostCode { get; set; }

		public virtual string Country { get; set; }

		public virtual string Phone { get; set; }

		public virtual string Email { get; set; }
        
		public virtual string Url { get; set; }

		public virtual string Notes { get; set; }

		public virtual IList<ISuppliedItem> SuppliedItems { get; set; }
		
		/// <summary>
		/// RowIndex starts at -1 and SupplierID is generated; SuppliedItems starts empty for the
		/// copy constructor and FromXElement to fill.
		/// </summary>
		public SupplierBase()
		{
			SupplierID = Utils.GenID(true);
			RowIndex = -1;
			Company = string.Empty;
		    Address1 = string.Empty;
		    Address2 = string.Empty;
		    City = string.Empty;
		    PostCode = string.Empty;
		    Country = string.Empty;
		    Phone = string.Empty;
		    Email = string.Empty;
		    Url = string.Empty;
			Notes=string.Empty;
			SuppliedItems = new List<ISuppliedItem>();
		}

        /// <summary>
        /// Creates a supplier object by passing the essential fields as parameters.
        /// </summary>
		public SupplierBase(string supplierId, string company, string address1, string address2, string city, string postCode, string country, string phone, string email, string notes, string url)
			: this()
		{
			// The parameters take notes before url, so positional callers must follow the
			// signature; SuppliedItems stays empty.
			SupplierID = supplierId;
			Company = company;
			Address1 = address1;
			Address2 = address2;
			City = city;
			PostCode = postCode;
			Country = country;
			Phone = phone;
			Email = email;
			Url = url;
			Notes = notes;
		}

        /// <summary>
        /// Creates a new SupplierBase and copies the data from a source object.
        /// </summary>
        /// <param name="supplier">Supplies the data to copy from</param>
        protected SupplierBase(ISupplier supplier)
			: this()
        {
            SupplierID = supplier.SupplierID;
            Company = supplier.Company;
            Address1 = supplier.Address1;
            Address2 = supplier.Address2;
            City = supplier.City;
            PostCode = supplier.PostCode;
            Country = supplier.Country;
            Phone = supplier.Phone;
            Email = supplier.Email;
            Url = supplier.Url;
            Notes = supplier.Notes;
        	RowIndex = supplier.RowIndex;
        	// The list is new, but each supplied item is added as the same object, so a copy
        	// shares its items with the source while adding or removing items affects only one
        	// list.
        	foreach (ISuppliedItem si in supplier.SuppliedItems)
        	{
        		SuppliedItems.Add(si);
        	}
        }

        public override string ToString()
        {
            return Company;
        }

        /// <summary>
        /// This method returns a cloned version of the SupplierBase object.
        /// </summary>
        public virtual ISupplier Clone()
        {

            // Returns a SupplierBase even when called on a derived type, since it goes through the
            // base copy constructor.
            ISupplier newsupplier = new SupplierBase(this);
            return newsupplier ;
        }
		
        /// <summary>
        /// Creates a new instance of this object from the xml representation
        /// </summary>
        public static SupplierBase FromXElement(XElement element)
        {
            try
            {
                // All eleven text children must exist; a missing one throws on Value and the outer
                // catch turns it into PelteDexException. Values are HTML-decoded but not trimmed.
                var newsupplier = new SupplierBase
                                          {
                                              SupplierID = HtmlUtils.HtmlDecode(element.Element("id").Value) ,
                                              Company = HtmlUtils.HtmlDecode(element.Element("company").Value),
                                              Address1 = HtmlUtils.HtmlDecode(element.Element("address1").Value),
                                              Address2 = HtmlUtils.HtmlDecode(element.Element("address2").Value),
                                              City = HtmlUtils.HtmlDecode(element.Element("city").Value),
                                              PostCode = HtmlUtils.HtmlDecode(element.Element("postcode").Value),
                                              Country = HtmlUtils.HtmlDecode(element.Element("country").Value),
                                              Phone = HtmlUtils.HtmlDecode(element.Element("phone").Value),
                                              Email = HtmlUtils.HtmlDecode(element.Element("email").Value),
											  Notes = HtmlUtils.HtmlDecode(element.Element("notes").Value),
											  Url = HtmlUtils.HtmlDecode(element.Element("url").Value)
        };
                // A missing items element reads as empty, and every child is taken whatever its
                // name, since ToXElement names each one after its type.
                XElement items = element.Element("items") ?? new XElement("items");
                foreach (XElement el in items.Elements())
                {
                    try
                    {
                        // The type text is parsed ignoring case, so "recipe" and "Recipe" both
                        // work. A type other than Recipe or Wine is dropped silently, while a
                        // missing type or itemid child is logged and skipped.
                        var type = (PairingTypes)Enum.Parse(typeof(PairingTypes), el.Element("type").Value, true);
                        switch (type)
                        {
							case PairingTypes.Recipe:
                                // Creating a RecipeBase generates a fresh ID and default recipe
                                // values, then the ItemID setter replaces that ID with the
                                // referenced one.
                                newsupplier.SuppliedItems.Add(new RecipeBase { ItemID = el.Element("itemid").Value });
                                break;
                            case PairingTypes.Wine:
                                newsupplier.SuppliedItems.Add(new WineBase { ItemID = el.Element("itemid").Value });
                                break;
                        }
                    }
                    catch
                    {
                        Console.WriteLine("Invalid item in supplier {0}", newsupplier.Company);
                    }
                }
                return newsupplier;
            }
            catch
            {
                throw new PelteDexException("Invalid supplier");
            }
        }

        /// <summary>
        /// Creates an Xml representation of the current instance - this can then be used to create a new instance later.
        /// </summary>
        public virtual XElement ToXElement()
        {
			var items = new XElement("items");
            foreach (ISuppliedItem si in SuppliedItems)
            {
                try
                {
                    // Each item becomes an element named by its lowercased type: a Recipe item
                    // with ID r1 becomes a recipe element holding type recipe and itemid r1.
                    var strtype = si.ItemType.ToString().ToLower();
                    var el = new XElement(
                        strtype,
                        new XElement("type", strtype),
                        new XElement("itemid", si.ItemID)
                        );
                    items.Add(el);
                }
                catch(Exception ex)
                {
                    Console.WriteLine("Error exporting category: {0}", ex.Message);
                }
            }
           // Text values are HTML-encoded to match FromXElement's decoding; url comes before notes
           // here, which the reader does not mind, since it looks children up by name.
           return new XElement("supplier",
                              new XElement("id", HtmlUtils.HtmlEncode(SupplierID)),
                              new XElement("company", HtmlUtils.HtmlEncode(Company)),
                              new XElement("address1", HtmlUtils.HtmlEncode(Address1)),
                              new XElement("address2", HtmlUtils.HtmlEncode(Address2)),
                              new XElement("city", HtmlUtils.HtmlEncode(City)),
                              new XElement("postcode", HtmlUtils.HtmlEncode(PostCode)),
                              new XElement("country", HtmlUtils.HtmlEncode(Country)),
                              new XElement("phone", HtmlUtils.HtmlEncode(Phone)),
                              new XElement("email", HtmlUtils.HtmlEncode(Email)),
							  new XElement("url", HtmlUtils.HtmlEncode(Url)),
							  new XElement("notes", HtmlUtils.HtmlEncode(Notes)),
                              items
                              );
        }

        public int CompareTo(Object obj)
		{
		    var si = obj as ISupplier;
            if (si == null)
            {
                return 1;
            }

            // Lowercases both company names with the invariant culture, so "alpha" sorts before
            // "Beta"; a null or non-supplier argument returns 1.
            int i = Company.ToLower(CultureInfo.InvariantCulture).CompareTo(si.Company.ToLower(CultureInfo.InvariantCulture));
			if(i!=0)
			{
				return i;
			}
            // Equal company names fall back to comparing hash codes; the typed overload below
            // follows the same steps.
            i = GetHashCode().CompareTo(obj.GetHashCode());
            return i;
        }

        public int CompareTo(ISupplier other)
        {
            if(other==null)
            {
                return 1;
            }
            int i = Company.ToLower(CultureInfo.InvariantCulture).CompareTo(other.Company.ToLower(CultureInfo.InvariantCulture));
            if(i!=0)
            {
                return i;
            }
            i = GetHashCode().CompareTo(other.GetHashCode());
            return i;
        }
    }

    /// <summary>
    /// Orders suppliers by company name, ignoring case with the invariant culture; a null supplier
    /// sorts after any non-null one and two nulls are equal.
    /// </summary>
    public class SupplierComparer : IComparer<ISupplier>
    {
        public int Compare(ISupplier x, ISupplier y)
        {
            if(x!=null && y!=null)
            {
                try
                {
                    return string.Compare(x.Company, y.Company, true, CultureInfo.InvariantCulture);
                }
                catch(Exception ex)
                {
                    // If the comparison throws, the message is written and control falls to the
                    // checks below; with both arguments non-null, the result is then -1.
                    Console.WriteLine(ex.Message);
                }                
            }
            if(x==null)
            {
                return y==null ? 0 : 1;
            }
            if(y==null)
            {
                return -1;
            }
            return -1;        
        }
    }
}
