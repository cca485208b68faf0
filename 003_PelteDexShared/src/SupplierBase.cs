using System;
using System.Collections.Generic;
using Galrador;

namespace PelteDex.Shared
{
	public class SupplierBase : ISupplier, IDbItem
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
			return s;
		}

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
	}
}
