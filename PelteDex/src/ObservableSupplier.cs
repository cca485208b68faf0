/*
 * Wraps supplier contact details for binding: each overridden property writes through SupplierBase
 * and then raises PropertyChanged with its own name. A supplier can be built empty, from another
 * ISupplier through the base copy constructor, from explicit values, or from XML with
 * FromXElement. Clone returns an independent observable copy.
 */
using System.ComponentModel;
using System.Xml.Linq;

using PelteDex.Shared;
using PelteDex.Core;

namespace PelteDex
{
	public class ObservableSupplier : SupplierBase, INotifyPropertyChanged
	{
		public override int RowIndex {
			get { return base.RowIndex ; }
			set { base.RowIndex = value; OnPropertyChanged("RowIndex"); }
		}

		public override string SupplierID {
			get { return base.SupplierID; }
			set { base.SupplierID = value; OnPropertyChanged("SupplierID"); }
		}

		public override string Company {
			get { return base.Company; }
			set { base.Company = value; OnPropertyChanged("Company"); }
		}

		public override string Address1 {
			get { return base.Address1; }		
			set { base.Address1 = value; OnPropertyChanged("Address1"); }
		}

		public override string Address2 {
			get { return base.Address2; }
			set { base.Address2 = value; OnPropertyChanged("Address2"); }
		}

		public override string City {
			get { return base.City; }
			set { base.City = value; OnPropertyChanged("City"); }
		}

		public override string PostCode {
			get { return base.PostCode; }
			set { base.PostCode = value; OnPropertyChanged("PostCode"); }
		}

		public override string Country {
			get { return base.Country; }
			set { base.Country = value; OnPropertyChanged("Country"); }
		}

		public override string Notes {
			get { return base.Notes; }
			set { base.Notes = value; OnPropertyChanged("Notes"); }
		}

		public override string Email {
			get { return base.Email; }
			set { base.Email = value; OnPropertyChanged("Email"); }
		}

		public override string Url {
			get { return base.Url; }
			set { base.Url = value; OnPropertyChanged("Url"); }
		}

		public override string Phone {
			get { return base.Phone; }
			set { base.Phone = value; OnPropertyChanged("Phone"); }
		}

		public ObservableSupplier() { }

		public ObservableSupplier(ISupplier supplier) : base(supplier) { }

		/// <summary>
		/// The parameter order is not the property order: phone comes before email, and notes
		/// before url, so positional callers must follow this list.
		/// </summary>
		public ObservableSupplier(string supplierId, string company, string address1,
			string address2, string city, string postCode,
			string country, string phone, string email,
			string notes, string url) :
			base(supplierId, company, address1, address2, city, postCode, country, phone, email, notes, url) { }

		public static ObservableSupplier FromXElement(XElement element)
		{
			// Any failure from ToSupplier or from the copy is rethrown as PelteDexException
			// with a fixed message, so callers only need to catch that type.
			try {
				ISupplier sup = element.ToSupplier();
				var retSup = new ObservableSupplier(sup);
				return retSup;
			}
			catch {
				throw new PelteDexException("Invalid supplier");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void OnPropertyChanged(string strPropertyName)
		{
			if (PropertyChanged != null) {
				PropertyChanged (this, new PropertyChangedEventArgs (strPropertyName));
			}
		}

		/// <summary>
		/// Passes the fields in the constructor's own order, and the initializer then sets
		/// RowIndex, so the copy keeps the original's position. The copy is a new object, so it
		/// starts with no PropertyChanged handlers.
		/// </summary>
		public override ISupplier Clone()
		{
			ISupplier supp = new ObservableSupplier(SupplierID,
				Company,
				Address1,
				Address2,
				City,
				PostCode,
				Country,
				Phone,
				Email,
				Notes,
				Url) { RowIndex = RowIndex };
				
			return supp;
		}
	}
}
