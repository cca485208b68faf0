using System;
using System.Collections.Generic;
using Galrador;
using PelteDex.Shared;

namespace PelteDex.Shared
{
	public class WineBase: IWine
	{
		public virtual int RowIndex { get; set; }

		public virtual string WineID { get; set; }

		public string ItemID {
			get { return this.WineID; }
			set { this.WineID = value; }
		}

		public PairingTypes ItemType { get { return PairingTypes.Recipe; } }

		public virtual string Name { get; set; }

		public virtual IList<ISupplier> Suppliers { get; set; }

		public virtual IList<IWineImage> Images { get; set; }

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

		public virtual DateTime LastModified { get; set; }

		public virtual DateTime Created { get; set; }

		public virtual string Url { get; set; }

		public WineBase()
		{
			this.WineID = Utils.GenID(true);
			this.Name = String.Empty;
			this.Attributes = WineAttributes.None;
			this.BestWith = String.Empty;
			this.BottleCost = 0.0;
			this.BottleSize = 750;
			this.Categories = new List<IAssignedRecipeCategory>();
			this.Images = new List<IWineImage>();
			this.Country = String.Empty;
			this.DrinkFrom = DateTime.Now;
			this.DrinkTo = DateTime.Now;
			this.HowToServe = String.Empty;
			this.Icon = "wine.png";
			this.IsRated = false;
			this.Rating = 3;
			this.LastModified = DateTime.Now;
			this.Created = DateTime.Now;
			this.Notes = String.Empty;
			this.Pairings = new List<IDbPairing>();
			this.Suppliers = new List<ISupplier>();
			this.Servings = 1;
			this.StockQuantity = 1;
			this.Temperature = WineTemperature.Any;
			this.Type = WineTypes.Unspecified;
			this.Style = String.Empty;
			this.Url = String.Empty;
			this.Vintage = DateTime.Now;
		}

		public WineBase(string wineId, string name, WineAttributes attributes, string bestWith, double bottleSize,
			double bottleCost, double quantity, DateTime drinkFrom, DateTime drinkTo, DateTime vintage, string howToServe,
			double servings, int rating, WineTemperature temperature, string icon, DateTime created, DateTime lastModified,
			string notes, IWineRegion region, string country, string style, string url, bool isRated,
			WineTypes type):this()
		{
			this.WineID = wineId;
			this.Name = name;
			this.Attributes = attributes;
			this.BestWith = bestWith;
			this.BottleCost = bottleCost;
			this.BottleSize = bottleSize;
			this.Categories = new List<IAssignedRecipeCategory>();
			this.Images = new List<IWineImage>();
			this.Country = country;
			this.DrinkFrom = drinkFrom;
			this.DrinkTo = drinkTo;
			this.Vintage = vintage;
			this.HowToServe = howToServe;
			this.Icon = icon;
			this.IsRated = isRated;
			this.Rating = rating;
			this.Region = region;
			this.Servings = servings;
			this.LastModified = lastModified;
			this.Created = created;
			this.Notes = notes;
			this.StockQuantity = quantity;
			this.Suppliers = new List<ISupplier>();
			this.Temperature = temperature;
			this.Style = style;
			this.Url = url;
			this.Type = type;
		}

		protected WineBase(IWine wine): this()
		{
			this.WineID = wine.WineID;
			this.Name = wine.Name;
			this.Attributes = wine.Attributes;
			this.BestWith = wine.BestWith;
			this.BottleCost = wine.BottleCost;
			this.BottleSize = wine.BottleSize;
			this.Country = wine.Country;
			this.Categories = wine.Categories;
			this.DrinkFrom = wine.DrinkFrom;
			this.DrinkTo = wine.DrinkTo;
			this.Vintage = wine.Vintage;
			this.HowToServe = wine.HowToServe;
			this.Icon = wine.Icon;
			this.IsRated = wine.IsRated;
			this.Rating = wine.Rating;
			this.Servings = wine.Servings;
			this.LastModified = wine.LastModified;
			this.Created = wine.Created;
			this.Notes = wine.Notes;
			this.Region = wine.Region;
			this.StockQuantity = wine.StockQuantity;
			this.Temperature = wine.Temperature;
			this.Style = wine.Style;
			this.Url = wine.Url;
			this.Type = wine.Type;
		}

		public override string ToString()
		{
			return this.Name;
		}

		public virtual IWine Clone() {
			var clone = new WineBase(this.WineID, this.Name, this.Attributes, this.BestWith,
				this.BottleSize, this.BottleCost, this.StockQuantity, this.DrinkFrom,
				this.DrinkTo, this.Vintage, this.HowToServe, this.Servings, this.Rating,
				this.Temperature, this.Icon, this.Created, this.LastModified, this.Notes,
				this.Region, this.Country, this.Style, this.Url, this.IsRated, this.Type);

			foreach (var cat in this.Categories) { clone.Categories.Add(cat.Clone()); }
			foreach (var supp in this.Suppliers) { clone.Suppliers.Add(supp.Clone()); }
			foreach (var dish in this.Pairings) { clone.Pairings.Add(dish.Clone()); }
			foreach (var image in this.Images) { clone.Images.Add((IWineImage)image.Clone()); }

			return clone;
		}

		public int CompareTo(object obj)
		{
			var recipe = obj as IWine;
			if (recipe == null) {return 1;}

			var c = this.Name.ToLowerInvariant().CompareTo(recipe.Name.ToLowerInvariant());
			if (c != 0) { return c; }

			c = this.GetHashCode().CompareTo(obj.GetHashCode());
			return c;
		}

		public int CompareTo(IWine other)
		{
			if (other == null) {return 1;}

			var c = this.Name.ToLowerInvariant().CompareTo(other.Name.ToLowerInvariant());
			if (c != 0) { return c; }

			c = this.GetHashCode().CompareTo(other.GetHashCode());
			return c;
		}
	} // End WineBase
}

namespace PelteDex.Core
{
	/// <summary>
	/// Concrete version of WineBase for internal use with the Pairing API.
	/// </summary>
	public class WinePairing: WineBase, IDbPairing
	{
		public WinePairing() {}
		public WinePairing(IWine wine): base(wine) {}

		public string ItemID {
			get { return this.WineID; }
			set { this.WineID = value; }
		}

		public IDbPairing Clone() {
			IWine item = base.Clone();
			return new WinePairing(item);
		}
	}
}
