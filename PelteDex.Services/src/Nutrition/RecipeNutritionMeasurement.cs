/*
 * Holds one recipe ingredient's link to a chosen food and portion as a bindable object whose
 * setters store the value and then raise PropertyChanged. IsValid is worked out on each read, so
 * the setters for the values it checks also announce IsValid. The portion setter copies the
 * currently chosen food into the portion, so the food must be chosen first. Choosing another food
 * later leaves an already set portion holding the earlier one.
 */
using System.ComponentModel;
using System.Collections.Generic;
using PelteDex.Services.Nutrition.USDA;
using PelteDex.Core;

namespace PelteDex.Services.Nutrition
{
    public class RecipeNutritionMeasurement : INotifyPropertyChanged
    {
        private bool isIncluded;
        public bool IsIncluded
        {
            get { return isIncluded; }
            set { isIncluded = value; OnPropertyChanged("IsIncluded"); }
        }

        private IIngredient recipeIngredient;
        public IIngredient RecipeIngredient
        {
            get { return recipeIngredient; }
            set { recipeIngredient = value; OnPropertyChanged("RecipeIngredient"); OnPropertyChanged("IsValid"); }
        }

        private USDAFood selectedIngredient;
        public USDAFood SelectedIngredient
        {
            get { return selectedIngredient; }
            set { selectedIngredient = value; OnPropertyChanged("SelectedIngredient"); OnPropertyChanged("IsValid"); }
        }

        private IEnumerable<USDAFood> alternativeFoods;
        public IEnumerable<USDAFood> AlternativeFoods
        {
            get { return alternativeFoods; }
            set { alternativeFoods = value; OnPropertyChanged("AlternativeFoods"); }
        }

        private FoodMeasurement selectedMeasurement;
        public FoodMeasurement SelectedMeasurement
        {
            get { return selectedMeasurement; }
            set
            { 
                selectedMeasurement = value;
                // Assigning a portion stamps it with SelectedIngredient; if no food is chosen yet,
                // Food becomes null and IsValid stays false.
                if (value != null)
                {
                    selectedMeasurement.Food = SelectedIngredient;
                }
                
                OnPropertyChanged("SelectedMeasurement"); 
                OnPropertyChanged("IsValid"); 
            }
        }
        
        private IEnumerable<FoodMeasurement> alternativeMeasurements;
        public IEnumerable<FoodMeasurement> AlternativeMeasurements
        {
            get { return alternativeMeasurements; }
            set { alternativeMeasurements = value; OnPropertyChanged("AlternativeMeasurements"); }
        }

        public int calorieOverride;
        /// <summary>
        /// Only its own name is announced, because IsValid does not read the override; it starts at
        /// 0.
        /// </summary>
        public int CalorieOverride
        {
            get { return calorieOverride; }
            set { calorieOverride = value; OnPropertyChanged("CalorieOverride"); }
        }

        public bool IsValid
        {
			get
			{
				// True only when every link is set and the portion amount is positive; an amount
				// of 0 gives false.
				return recipeIngredient != null
					&& selectedIngredient != null
					&& selectedMeasurement != null
					&& selectedMeasurement.Food != null
					&& selectedMeasurement.Amount > 0;
			}
        }
       
        public RecipeNutritionMeasurement()
        {
            // This goes through the setter, so a notification fires before any handler can be
            // attached.
            IsIncluded = false;
        }

        public RecipeNutritionMeasurement(IIngredient ing)
        {
            // Fields are written directly, so creating a linked ingredient raises no notifications
            // and it starts included.
            this.isIncluded = true;
            this.recipeIngredient = ing;
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string strPropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
            }
        }
    }
}
