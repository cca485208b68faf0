/*
 * Models one serving measurement of a food: how many servings, what a serving is called and how
 * many grams one serving weighs. The abstract base stores these values and, on each change, also
 * raises GramWeight and ServingSize, which only the derived FoodMeasurement defines, so bound
 * screens refresh the computed text. FoodMeasurement derives total grams and a display string from
 * them. USDAServiceMeasurement adds the search-service ID string and result number that its food
 * is resolved from.
 */
#region Using Directives
using System;
using System.ComponentModel;
using System.Windows;
using PelteDex.Database;
#endregion

namespace PelteDex.NutritionLookup
{
    public abstract class IFoodMeasurement : INotifyPropertyChanged
    {
        public virtual IFood Food
        {
            get { return this.food; }
            set
            {
                this.food = value;
                OnPropertyChanged("Food");
                OnPropertyChanged("ServingSize");
            }
        }

        public virtual double Amount
        {
            get { return this.amount; }
            set
            {
                this.amount = value;
                OnPropertyChanged("Amount");
                OnPropertyChanged("GramWeight");
                OnPropertyChanged("ServingSize");
            }
        }

        public virtual double GramWeightPerServing
        {
            get { return this.gramWeightPerServing; }
            set
            {
                this.gramWeightPerServing = value;
                OnPropertyChanged("GramWeightPerServing");
                OnPropertyChanged("GramWeight");
                OnPropertyChanged("ServingSize");
            }
        }

        public virtual string Description
        {
            get { return description; }
            set
            {
                this.description = value;
                OnPropertyChanged("Description");
                OnPropertyChanged("ServingSize");
            }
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

        public override string ToString()
        {
            // Example: Amount 2, Description "cup", a food named Flour and 120 g per serving give
            // "2 cup - Flour (2x120)"; a null food drops the name part.
            return string.Format("{0} {1}{2} ({0}x{3})", amount, description ?? string.Empty, food == null ? "" : " - " + food.Name, gramWeightPerServing);
        }

        private IFood food;
        private double amount;
        private double gramWeightPerServing;
        private string description;
    }

    public class FoodMeasurement : IFoodMeasurement, INotifyPropertyChanged
    {
        public double GramWeight
        {
            // Total grams for the chosen amount, e.g. 2 servings of 120 g give 240.
            get { return GramWeightPerServing * Amount; }
        }

        public string ServingSize
        {
            get
            {
                string servingDescription = null;
                // Traces with 120 g per serving: empty description and Amount 2 give "2 (240g)";
                // empty description and Amount 0 leave the description null, so only "0g" is
                // returned; "cup" and Amount 2 give "2 x cup (240g)"; "cup" and Amount 0 fall back
                // to the food name plus " (0g)", which needs Food to be set.
                if (String.IsNullOrEmpty(this.Description))
                {
                    if (Amount > 0)
                        servingDescription = "" + Amount.ToString("0.##");
                }
                else
                {
                    if (Amount > 0)
                        servingDescription = string.Format("{0} x {1}", Amount, this.Description);
                    else
                        servingDescription = this.Food.Name;
                }

                string weight = servingDescription == null ? GramWeight.ToString("0.#") + "g" : string.Format(" ({0:0.#}g)", this.GramWeight);
                return servingDescription + weight;
            }
        }

        public FoodMeasurement()
        {
            this.Amount = 0;
            this.GramWeightPerServing = 0;
            this.Description = string.Empty;
        }

        public FoodMeasurement(double amount, string description, double gramWeightPerSeving)
        {
            this.Amount = amount;
            this.Description = description;
            this.GramWeightPerServing = gramWeightPerSeving;
        }

        public FoodMeasurement Clone()
        {
            // Needs Food to be non-null; the copy gets the result of Food's own Clone rather than
            // the same food reference.
            return new FoodMeasurement(this.Amount, this.Description, this.GramWeightPerServing) { Food = this.Food.Clone() };
        }
    }

    public class USDAServiceMeasurement : FoodMeasurement
    {
        public int ResultNumber { get; set; }
        public string IDString { get; set; }

        public USDAServiceMeasurement()
        {
        }

        public USDAServiceMeasurement(string idString)
        {
            this.IDString = idString;
            // The parameterless base constructor runs first, so Amount and grams per serving stay
            // 0 and only the food comes from the ID string.
            this.Food = USDASearchService.ParseFoodIDString(idString);
        }

        public USDAServiceMeasurement(double amount, string description, double weight, string idString, int resultNumber)
            : base(amount, description, weight)
        {
            this.IDString = idString;
            this.ResultNumber = resultNumber;
        }

        public new USDAServiceMeasurement Clone()
        {
            // Hides the base Clone instead of overriding it, so a call through a FoodMeasurement
            // reference returns a plain FoodMeasurement without IDString or ResultNumber. This
            // version shares the same Food reference and accepts a null Food.
            return new USDAServiceMeasurement(this.Amount, this.Description, this.GramWeightPerServing, this.IDString, this.ResultNumber) { Food = this.Food };
        }
    }
}
