/*
 * Represents a supplier's contact details and the items it supplies, with case-insensitive
 * ordering by company name and conversion to and from XML. The default constructor generates a new
 * SupplierID and sets empty strings. The other constructors, Clone and FromXElement start from it
 * and then overwrite fields. SuppliedItems holds references: copies add the same item objects
 * rather than cloning them. The XML form keeps only each item's type and ID, so reading it back
 * yields RecipeBase or WineBase objects that carry only an ItemID.
 */
using System.Xml.Linq;
using System;
using System.Collections.Generic;
using Galrador;

namespace PelteDex.Shared
{
	public class SupplierBase : ISupplier, IDbItem, IPelteDexSerializable
	{
		#region Public properties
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
		#endregion
		
		#region Constructors
		public SupplierBase()
		{
			// Every supplier built through this constructor gets a newly generated ID unless a
			// later assignment replaces it, as the other constructors and FromXElement do.
			SupplierID = Galrador.Utils.GenID(true);
			RowIndex = -1;
			Company = String.Empty;
			Address1 = String.Empty;
			Address2 = String.Empty;
			City = String.Empty;
			PostCode = String.Empty;
			Country = String.Empty;
			Phone = String.Empty;
			Email = String.Empty;
			Url = String.Empty;
			Notes = String.Empty;
			
			SuppliedItems = new List<ISuppliedItem>();
		}
		
		/// <summary>
		/// Note the parameter order: notes comes before url. Callers such as Clone must pass them
		/// in that order.
		/// </summary>
		public SupplierBase(string supplierId, string company, string address1, string address2,
		                    string city, string postCode, string country, string phone,
		                    string email, string notes, string url) : this()
		{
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
		/// Copies the item references into this instance's own list. Adding to or removing from
		/// either list later does not affect the other, but the items themselves are shared.
		/// </summary>
		protected SupplierBase(ISupplier supplier) : this()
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
			
			foreach (ISuppliedItem item in supplier.SuppliedItems) {
				SuppliedItems.Add(item);
			}
		}
		#endregion

		public override string ToString()
		{
			return Company;
		}

		public virtual ISupplier Clone()
		{
			var s = new SupplierBase(SupplierID, Company, Address1, Address2, City,
			                         PostCode, Country, Phone, Email, Notes, Url);
			// RowIndex is not a constructor parameter, so it is copied separately. Without this
			// line the clone keeps the default of -1.
			s.RowIndex = RowIndex;
			foreach (ISuppliedItem item in SuppliedItems) {
				s.SuppliedItems.Add(item);
			}
			return s;
		}

		/// <summary>
		/// Orders by company name, ignoring case. Any object that is not an ISupplier, including
		/// null, returns 1. Equal names fall back to comparing hash codes, so the result is 0 only
		/// when the names match and the hash codes are equal.
		/// </summary>
		public int CompareTo(object obj)
		{
			ISupplier supplier = obj as ISupplier;
			if (supplier == null) {
				return 1;
			}

			int result = Company.ToLowerInvariant().CompareTo(supplier.Company.ToLowerInvariant());
			if (result != 0) {
				return result;
			}

			result = GetHashCode().CompareTo(obj.GetHashCode());
			return result;
		}

		/// <summary>
		/// Same ordering rule as the object overload. A null argument returns 1.
		/// </summary>
		public int CompareTo(ISupplier other)
		{
			if (other == null) {
				return 1;
			}

			int result = Company.ToLowerInvariant().CompareTo(other.Company.ToLowerInvariant());
			if (result != 0) {
				return result;
			}

			result = GetHashCode().CompareTo(other.GetHashCode());
			return result;
		}

		/// <summary>
		/// Creates a new instance of this object from the xml representation
		/// </summary>
		public static SupplierBase FromXElement(XElement element)
		{
			// Every contact child element is required, and a missing one throws inside this try.
			// Any such failure surfaces as PelteDexException("Invalid supplier").
			try
			{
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
				// A missing items element is treated as empty, so older or minimal XML still loads
				// with no supplied items.
				XElement items = element.Element("items") ?? new XElement("items");
				foreach (XElement el in items.Elements())
				{
					try
					{
						// The type name is parsed case-insensitively, which matches the lowercase
						// names ToXElement writes. Pairing types other than Recipe and Wine are
						// skipped by the switch. A malformed entry is logged and dropped without
						// failing the whole supplier.
						var type = (PairingTypes)Enum.Parse(typeof(PairingTypes), el.Element("type").Value, true);
						switch (type)
						{
							case PairingTypes.Recipe:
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
					// The child element is named after the lowercased item type. For example, a
					// wine item becomes a wine element containing type "wine" and its itemid.
					// FromXElement ignores the element name and reads only the type child.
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
					// A failure here drops only that item, and the export continues.
					Console.WriteLine("Error exporting category: {0}", ex.Message);
				}
			}
		   // Text fields are HTML-encoded to match the decoding in FromXElement. The items element
		   // is always written, even when it is empty.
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
	}
}
