/*
 * Holds one recipe ingredient's nutrition match for a bound screen: the ingredient, the chosen
 * database food and its alternatives, the chosen serving measurement and its alternatives, a
 * calorie override and an inclusion flag. Every setter raises PropertyChanged for its own name.
 * The setters of the three inputs to IsValid also raise IsValid, because that property has no
 * field and a screen only re-reads it when told. Set SelectedIngredient before
 * SelectedMeasurement, because the measurement takes its food only at the moment it is assigned.
 */
#region Using Directives
using System.ComponentModel;
using System.Collections.Generic;
using PelteDex.Core;
#endregion

namespace PelteDex.NutritionLookup
{
    public class RecipeNutritionMeasurement : INotifyPropertyChanged
    {
        public bool IsIncluded
        {
            get { return this.isIncluded; }
            set
            {
                this.isIncluded = value;
                this.OnPropertyChanged("IsIncluded");
            }
        }

        public Ingredient RecipeIngredient
        {
            get { return this.recipeIngredient; }
            set
            {
                recipeIngredient = value;
                OnPropertyChanged("RecipeIngredient");
                OnPropertyChanged("IsValid");
            }
        }

        public USDAFood SelectedIngredient
        {
            get { return this.selectedIngredient; }
            set
            {
                selectedIngredient = value;
                this.OnPropertyChanged("SelectedIngredient");
                OnPropertyChanged("IsValid");
            }
        }

        public IEnumerable<USDAFood> AlternativeFoods
        {
            get { return this.alternativeFoods; }
            set
            {
                this.alternativeFoods = value;
                this.OnPropertyChanged("AlternativeFoods");
            }
        }

        public FoodMeasurement SelectedMeasurement
        {
            get { return this.selectedMeasurement; }
            set
            {
                selectedMeasurement = value;
                // The measurement's Food is taken from whatever SelectedIngredient holds now.
                // Changing SelectedIngredient later does not update it, so IsValid can stay false
                // until a measurement is assigned again.
                if (value != null)
                {
                    selectedMeasurement.Food = SelectedIngredient;
                }
                OnPropertyChanged("SelectedMeasurement");
                OnPropertyChanged("IsValid");
            }
        }

        public IEnumerable<FoodMeasurement> AlternativeMeasurements
        {
            get { return this.alternativeMeasurements; }
            set
            {
                this.alternativeMeasurements = value;
                this.OnPropertyChanged("AlternativeMeasurements");
            }
        }

        public int CalorieOverride
        {
            get { return this.calorieOverride; }
            set
            {
                this.calorieOverride = value;
                this.OnPropertyChanged("CalorieOverride");
            }
        }

        /// <summary>
        /// True only when every link is present and the serving amount is positive. For example, a
        /// measurement with Amount 0, or one assigned while SelectedIngredient was null, keeps the
        /// row invalid.
        /// </summary>
        public bool IsValid
        {
            get { return recipeIngredient != null && selectedIngredient != null && selectedMeasurement != null && selectedMeasurement.Food != null && selectedMeasurement.Amount > 0; }
        }

        public RecipeNutritionMeasurement()
        {
            // Goes through the property, so a bare row starts excluded; no handler can be attached
            // yet, so the event reaches nobody.
            this.IsIncluded = false;
        }

        public RecipeNutritionMeasurement(Ingredient ing)
        {
            // Writes the fields directly and raises no events. A row built for an ingredient
            // starts included but has no food or measurement, so it starts invalid.
            this.isIncluded = true;
            this.recipeIngredient = ing;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string strPropertyName)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
            }
        }
        #endregion

        private bool isIncluded;
        private Ingredient recipeIngredient;
        private USDAFood selectedIngredient;
        private IEnumerable<USDAFood> alternativeFoods;
        private FoodMeasurement selectedMeasurement;
        private IEnumerable<FoodMeasurement> alternativeMeasurements;
        public int calorieOverride;
    }
}
