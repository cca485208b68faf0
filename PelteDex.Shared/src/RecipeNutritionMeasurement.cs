/*
 * Links one recipe ingredient to the food chosen for it and to a serving of that food, alongside
 * the candidate foods and servings offered for the choice. Every setter raises PropertyChanged,
 * and those that affect the match also raise it for IsValid. The serving setter stamps the
 * currently selected food onto the serving, so the food must be chosen before the serving.
 */
using System.Collections.Generic;
using System.ComponentModel;
using PelteDex.Shared.USDA;

namespace PelteDex.Shared
{
	public class RecipeNutritionMeasurement : INotifyPropertyChanged
	{
		#region Members and Properties

		bool isIncluded;
		/// <summary>
		/// Determines whether or not this measurement will be included in the recipe nutrition calculations.
		/// </summary>
		public bool IsIncluded
		{
			get { return isIncluded; }
			set
			{
				isIncluded = value;
				OnPropertyChanged("IsIncluded");
			}
		}

		IIngredient recipeIngredient;
		/// <summary>
		/// Describes the ingredient according to the recipe.
		/// </summary>
		public IIngredient RecipeIngredient
		{
			get { return recipeIngredient; }
			set
			{
				recipeIngredient = value;
				OnPropertyChanged("RecipeIngredient");
				OnPropertyChanged("IsValid");
			}
		}

		USDAFood selectedIngredient;
		/// <summary>
		/// The ingredient that has been matched to the recipe ingredient.
		/// </summary>
		public USDAFood SelectedIngredient
		{
			get { return selectedIngredient; }
			set
			{
				selectedIngredient = value;
				OnPropertyChanged("SelectedIngredient");
				OnPropertyChanged("IsValid");
			}
		}

		IEnumerable<USDAFood> alternativeFoods;

		/// <summary>
		/// A list of possible ingredients that match the RecipeIngredient.
		/// </summary>
		public IEnumerable<USDAFood> AlternativeFoods
		{
			get { return alternativeFoods; }
			set
			{
				alternativeFoods = value;
				OnPropertyChanged("AlternativeFoods");
			}
		}

		CommonFoodServing selectedMeasurement;
		/// <summary>
		/// The matched measurement to the recipe ingredient.
		/// </summary>
		public CommonFoodServing SelectedMeasurement
		{
			get { return selectedMeasurement; }
			set
			{
				selectedMeasurement = value;
				// The serving passed in is modified so its Food is the selected food. A later
				// change to SelectedIngredient does not reach it, and a null SelectedIngredient
				// leaves the serving without a food, which makes IsValid false.
				if (value != null)
					selectedMeasurement.Food = SelectedIngredient;
				
				OnPropertyChanged("SelectedMeasurement");
				OnPropertyChanged("IsValid");
			}
		}

		IEnumerable<CommonFoodServing> alternativeMeasurements;
		/// <summary>
		/// A list of possible measurements that match the serving size, amount and ingredient listed by the RecipeIngredient.
		/// </summary>
		public IEnumerable<CommonFoodServing> AlternativeMeasurements
		{
			get { return alternativeMeasurements; }
			set
			{
				alternativeMeasurements = value;
				OnPropertyChanged("AlternativeMeasurements");
			}
		}

		public int calorieOverride;
		public int CalorieOverride
		{
			get { return calorieOverride; }
			set
			{
				calorieOverride = value;
				OnPropertyChanged("CalorieOverride");
			}
		}

		public bool IsValid
		{
			get
			{
				// True only when ingredient, food and serving are all set, the serving carries a
				// food and its Amount is above zero, so a zero-amount serving counts as
				// incomplete. A change to the serving's own Amount raises no IsValid notification
				// here.
				return (recipeIngredient != null &&
 					  selectedIngredient != null &&
						selectedMeasurement != null &&
						selectedMeasurement.Food != null &&
						selectedMeasurement.Amount > 0);
			}
		}

		#endregion

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises the PropertyChanged event
		/// </summary>
		/// <param name="strPropertyName">The property that has changed</param>
		protected virtual void OnPropertyChanged(string strPropertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
		}
		#endregion

		public RecipeNutritionMeasurement()
		{
			// A parameterless instance starts excluded from the nutrition totals, whereas one
			// built from an ingredient starts included.
			IsIncluded = false;
		}

		public RecipeNutritionMeasurement(IIngredient ing)
		{
			// Fields are assigned directly, so no change events are raised during construction.
			isIncluded = true;
			recipeIngredient = ing;
		}
	}
}
