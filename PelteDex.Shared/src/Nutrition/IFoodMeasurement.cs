/*
 * Holds one serving measurement of a food: which food, how many servings, grams per serving and a
 * text description, all as overridable properties that DataContract serialization can carry. Each
 * setter stores its value and then raises PropertyChanged for its own name and for every other
 * name whose shown value depends on it, so bound views refresh. ToString reads the backing fields
 * directly, so it prints even when a getter's contract would not hold.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.Contracts;
using System.Runtime.Serialization;

namespace PelteDex.Shared.Nutrition
{
	/// <summary>
	/// Represents a measurement of a food, in terms of both the amount and the type of serving.
	/// </summary>
	[KnownType(typeof(PelteDex.Shared.Nutrition.USDA.USDAServiceMeasurement))]
	[KnownType(typeof(PelteDex.Shared.Nutrition.USDA.USDAFood))]
    [DataContract]
	public abstract class IFoodMeasurement : INotifyPropertyChanged
	{
		private IFood food;
		/// <summary>
		/// Gets or sets the <see cref="IFood"/> that corresponds to this measurement.
		/// </summary>
		/// <value>The <see cref="IFood"/>.</value>
		[DataMember]
		public virtual IFood Food
		{
			get
			{
				// Under Code Contracts the getter promises a non-null food, but the setter stores
				// whatever it is given.
				Contract.Ensures(Contract.Result<IFood>() != null);
				return food;
			}
			set
			{
				food = value;
				OnPropertyChanged("Food");
				// ServingSize is raised by every setter, since it is announced as depending on all
				// four stored values.
				OnPropertyChanged("ServingSize");
			}
		}

		private double amount;
		/// <summary>
		/// Gets or sets the amount of servings of the <see cref="IFood"/> to which this measurement corresponds.
		/// </summary>
		/// <value>The amount of servings.</value>
		/// <remarks>Must be positive.</remarks>
		[DataMember]
		public virtual double Amount
		{
			get
			{
				// Promises a positive count to callers; the setter itself accepts any value,
				// including zero or negative.
				Contract.Ensures(Contract.Result<double>() > 0);
				return amount;
			}
			set
			{
				amount = value;
				OnPropertyChanged("Amount");
				OnPropertyChanged("Name");
				OnPropertyChanged("ServingSize");
			}
		}

		private double gramWeightPerServing;
		/// <summary>
		/// Gets or sets the gram weight of each food service.
		/// </summary>
		/// <value>The amount of grams per serving.</value>
		/// <remarks>Must be positive.</remarks>
		[DataMember]
		public virtual double GramWeightPerServing
		{
			get
			{
				Contract.Ensures(Contract.Result<double>() > 0);
				return gramWeightPerServing;
			}
			set
			{
				gramWeightPerServing = value;
				OnPropertyChanged("GramWeightPerServing");
				// GramWeight is announced here as well, since it is reported as changing with the
				// per-serving weight.
				OnPropertyChanged("GramWeight");
				OnPropertyChanged("ServingSize");
			}
		}

		private string description;
		/// <summary>
		/// Gets or sets a human-readable description of this measurement.
		/// </summary>
		/// <value>The description.</value>
		/// <remarks>Must not be blank.</remarks>
		[DataMember]
		public virtual string Description
		{
			get
			{
				Contract.Ensures(!string.IsNullOrWhiteSpace(Contract.Result<string>()));
				return description;
			}
			set
			{
				description = value;
				OnPropertyChanged("Description");
				OnPropertyChanged("ServingSize");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void OnPropertyChanged(string strPropertyName)
		{
			// With no subscribers the event is null, and invoking it would throw.
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
			}
		}

		public override string ToString()
		{
			// Null description and food print as empty text. For example, amount 2, description
			// "cup", food named "Rice" and 158 grams give "2 cup - Rice (2x158)".
			return String.Format("{0} {1}{2} ({0}x{3})", amount, description ?? String.Empty, food == null ? "" : " - " + food.Name, gramWeightPerServing);
		}
	}
}
