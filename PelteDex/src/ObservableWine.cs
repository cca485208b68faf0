/*
 * Wraps the shared wine record so a WPF view updates when it changes: every overridden property
 * stores its value in WineBase and then raises PropertyChanged with its own name. The constructors
 * replace the category, pairing, supplier and image lists with ObservableCollection instances and
 * wrap any region in an ObservableWineRegion, so nested data can notify as well. FromXElement
 * turns stored XML into a wine through the ToWine extension and then into this type. Clone
 * rebuilds a full copy through the long constructor and then clones each collection item into it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml.Linq;
using PelteDex.Core;
using PelteDex.Services;
using PelteDex.Shared;

namespace PelteDex
{
    /// <summary>
    /// Every setter below follows one pattern: write through to the base, then notify. The event
    /// fires on each assignment, even when the value is unchanged, and stays silent when no handler
    /// is attached.
    /// </summary>
    public class ObservableWine : WineBase, INotifyPropertyChanged
    {
		#region Properties

        public override int RowIndex
        {
			get
			{
				return base.RowIndex;
			}

			set
			{
				base.RowIndex = value;
				OnPropertyChanged("RowIndex");
			}
        }

        public override string WineID
        {
			get
			{
				return base.WineID;
			}

			set
			{
				base.WineID = value;
				OnPropertyChanged("WineID");
			}
        }

        public override string Name
        {
			get
			{
				return base.Name;
			}

			set
			{
				base.Name = value;
				OnPropertyChanged("Name");
			}
        }

        public override WineAttributes Attributes
        {
			get
			{
				return base.Attributes;
			}

			set
			{
				base.Attributes = value;
				OnPropertyChanged("Attributes");
			}
        }

        public override string BestWith
        {
			get
			{
				return base.BestWith;
			}

			set
			{
				base.BestWith = value;
				OnPropertyChanged("BestWith");
			}
        }

        public override double BottleCost
        {
			get
			{
				return base.BottleCost;
			}

			set
			{
				base.BottleCost = value;
				OnPropertyChanged("BottleCost");
			}
        }

        public override double BottleSize
        {
			get
			{
				return base.BottleSize;
			}

			set
			{
				base.BottleSize = value;
				OnPropertyChanged("BottleSize");
			}
        }

        public override double StockQuantity
        {
			get
			{
				return base.StockQuantity;
			}

			set
			{
				base.StockQuantity = value;
				OnPropertyChanged("StockQuantity");
			}
        }

        public override DateTime DrinkFrom
        {
			get
			{
				return base.DrinkFrom;
			}

			set
			{
				base.DrinkFrom = value;
				OnPropertyChanged("DrinkFrom");
			}
        }

        public override DateTime DrinkTo
        {
			get
			{
				return base.DrinkTo;
			}

			set
			{
				base.DrinkTo = value;
				OnPropertyChanged("DrinkTo");
			}
        }

        public override DateTime Vintage
        {
			get
			{
				return base.Vintage;
			}

			set
			{
				base.Vintage = value;
				OnPropertyChanged("Vintage");
			}
        }

        public override string HowToServe
        {
			get
			{
				return base.HowToServe;
			}

			set
			{
				base.HowToServe = value;
				OnPropertyChanged("HowToServe");
			}
        }

        /// <summary>
        /// Setting a plain IWineRegion here stores it as given; only the constructors wrap regions
        /// in ObservableWineRegion.
        /// </summary>
        public override IWineRegion Region
        {
			get
			{
				return base.Region;
			}

			set
			{
				base.Region = value;
				OnPropertyChanged("Region");
			}
        }

        public override string Country
        {
			get
			{
				return base.Country;
			}

			set
			{
				base.Country = value;
				OnPropertyChanged("Country");
			}
        }

        public override string Style
        {
			get
			{
				return base.Style;
			}

			set
			{
				base.Style = value;
				OnPropertyChanged("Style");
			}
        }

        /// <summary>
        /// Replacing the whole list raises Suppliers, but adding to or removing from it raises
        /// nothing here. Item-level updates rely on the list being an ObservableCollection, as the
        /// constructors make it.
        /// </summary>
        public override IList<ISupplier> Suppliers
        {
			get
			{
				return base.Suppliers;
			}

			set
			{
				base.Suppliers = value;
				OnPropertyChanged("Suppliers");
			}
        }

        public override IList<IWineImage> Images
        {
			get
			{
				return base.Images;
			}

			set
			{
				base.Images = value;
				OnPropertyChanged("Images");
			}
        }

        public override WineTemperature Temperature
        {
			get
			{
				return base.Temperature;
			}

			set
			{
				base.Temperature = value;
				OnPropertyChanged("Temperature");
			}
        }

        public override WineTypes Type
        {
			get
			{
				return base.Type;
			}

			set
			{
				base.Type = value;
				OnPropertyChanged("Type");
			}
        }

        public override string Notes
        {
			get
			{
				return base.Notes;
			}

			set
			{
				base.Notes = value;
				OnPropertyChanged("Notes");
			}
        }

        public override IList<IAssignedRecipeCategory> Categories
        {
			get
			{
				return base.Categories;
			}

			set
			{
				base.Categories = value;
				OnPropertyChanged("Categories");
			}
        }

        public override IList<IDbPairing> Pairings
        {
			get
			{
				return base.Pairings;
			}

			set
			{
				base.Pairings = value;
				OnPropertyChanged("Pairings");
			}
        }

        public override double Servings
        {
			get
			{
				return base.Servings;
			}

			set
			{
				base.Servings = value;
				OnPropertyChanged("Servings");
			}
        }

        public override int Rating
        {
			get
			{
				return base.Rating;
			}

			set
			{
				base.Rating = value;
				OnPropertyChanged("Rating");
			}
        }

        public override bool IsRated
        {
			get
			{
				return base.IsRated;
			}

			set
			{
				base.IsRated = value;
				OnPropertyChanged("IsRated");
			}
        }

        public override string Icon
        {
			get
			{
				return base.Icon;
			}

			set
			{
				base.Icon = value;
				OnPropertyChanged("Icon");
			}
        }

        public override DateTime Created
        {
			get
			{
				return base.Created;
			}

			set
			{
				base.Created = value;
				OnPropertyChanged("Created");
			}
        }

        public override DateTime LastModified
        {
			get
			{
				return base.LastModified;
			}

			set
			{
				base.LastModified = value;
				OnPropertyChanged("LastModified");
			}
        }

        public override string Url
        {
			get
			{
				return base.Url;
			}

			set
			{
				base.Url = value;
				OnPropertyChanged("Url");
			}
        }
        #endregion

		#region ctor

        /// <summary>
        /// Starts with four empty observable collections, so items can be added and bound to
        /// straight away.
        /// </summary>
        public ObservableWine()
            : base()
        {
			// These assignments go through the overriding setters, but no handler can be attached
			// yet inside the constructor, so OnPropertyChanged returns early.
			Categories = new ObservableCollection<IAssignedRecipeCategory>();
			Pairings = new ObservableCollection<IDbPairing>();
			Suppliers = new ObservableCollection<ISupplier>();
			Images = new ObservableCollection<IWineImage>();
        }

        /// <summary>
        /// Copies the scalar fields through base(wine), then puts the source's list items into new
        /// ObservableCollection instances. The lists are new, but the items are the same objects as
        /// in the source wine, so editing an item edits it in both. A null list on the source
        /// throws ArgumentNullException from the ObservableCollection constructor.
        /// </summary>
        public ObservableWine(IWine wine)
            : base(wine)
        {
			Categories = new ObservableCollection<IAssignedRecipeCategory>(wine.Categories);
			Pairings = new ObservableCollection<IDbPairing>(wine.Pairings);
			Suppliers = new ObservableCollection<ISupplier>(wine.Suppliers);
			Images = new ObservableCollection<IWineImage>(wine.Images);

			// Without a region, the value set by base(wine) is kept; otherwise it is swapped for
			// an observable wrapper built from the source region.
			if (wine.Region != null)
			{
				this.Region = new ObservableWineRegion(wine.Region);
			}
        }

		/// <summary>
		/// Used by Clone: fields arrive as separate values, the four collections start empty, and a
		/// non-null region is wrapped in a new ObservableWineRegion built from it.
		/// </summary>
		public ObservableWine(
			string wineId,
			string name,
			WineAttributes attributes,
			string bestWith,
			double bottleSize,
			double bottleCost,
			double quantity,
			DateTime drinkFrom,
			DateTime drinkTo,
			DateTime vintage,
			string howToServe,
			double servings,
			int rating,
			WineTemperature temperature,
			string icon,
			DateTime created,
			DateTime lastModified,
			string notes,
			IWineRegion region,
			string country,
			string style,
			string url,
			bool isRated,
			WineTypes type
			) : base(
				wineId,
				name,
				attributes,
				bestWith,
				bottleCost,
				bottleSize,
				quantity,
				drinkFrom,
				drinkTo,
				vintage,
				howToServe,
				servings,
				rating,
				temperature,
				icon,
				created,
				lastModified,
				notes,
				region,
				country,
				style,
				url,
				isRated,
				type
				)
		{
			Categories = new ObservableCollection<IAssignedRecipeCategory>();
			Pairings = new ObservableCollection<IDbPairing>();
			Suppliers = new ObservableCollection<ISupplier>();
			Images = new ObservableCollection<IWineImage>();

			if (region != null)
			{
				this.Region = new ObservableWineRegion(region);
			}
		}

		/// <summary>
		/// Any exception from parsing or construction is replaced by a PelteDexException with a
		/// fixed message, so the caller loses the original cause.
		/// </summary>
		public static ObservableWine FromXElement(XElement element)
		{
			try
			{
				IWine wine = element.ToWine();
				ObservableWine o = new ObservableWine(wine);
				return o;
			}
			catch
			{
				throw new PelteDexException("Invalid wine");
			}
		}
		#endregion

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Called by every setter with the property's own name; a misspelt name would leave
		/// bindings on that property without updates.
		/// </summary>
		protected virtual void OnPropertyChanged(string strPropertyName)
		{
			// Make sure someone is listening to event
			if (PropertyChanged == null)
				return;
			PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
		}
		#endregion

		/// <summary>
		/// Scalar fields go through the long constructor, and RowIndex is set afterwards by the
		/// initializer. Each collection item is then put through its own Clone instead of being
		/// shared by reference.
		/// </summary>
		public override IWine Clone()
		{
			IWine wine = new ObservableWine(
				this.WineID,
				this.Name,
				this.Attributes,
				this.BestWith,
				this.BottleSize,
				this.BottleCost,
				this.StockQuantity,
				this.DrinkFrom,
				this.DrinkTo,
				this.Vintage,
				this.HowToServe,
				this.Servings,
				this.Rating,
				this.Temperature,
				this.Icon,
				this.Created,
				this.LastModified,
				this.Notes,
				this.Region,
				this.Country,
				this.Style,
				this.Url,
				this.IsRated,
				this.Type
				)
			{
				RowIndex = this.RowIndex
			};

			// The foreach casts every IAssignedRecipeCategory to IRecipeCategory and throws
			// InvalidCastException for an entry that does not implement it. Each clone is then
			// wrapped in an ObservableAssignedRecipeCategory.
			foreach (IRecipeCategory cat in this.Categories)
				wine.Categories
					.Add(new ObservableAssignedRecipeCategory(cat.Clone()));

			foreach (var pair in this.Pairings)
				wine.Pairings.Add(pair.Clone());

			foreach (var supplier in this.Suppliers)
				wine.Suppliers.Add(supplier.Clone());

			// Each image's Clone comes from IItemImage, and the result is cast back to IWineImage;
			// the cast throws if the clone does not implement that interface.
			foreach (var image in this.Images)
				wine.Images.Add((IWineImage)image.Clone());

			return wine;
		}
	}
}
