/*
 * Records how much of one nutrient a food serving holds, with its unit and owning serving, and
 * raises OnPropertyChanged with the property's name after each of those three values is stored, so
 * listeners see every change.
 */
using System;

namespace PelteDex.Shared
{
    /// <summary>
    /// The amount of one nutrient in a serving of a food.
    /// </summary>
    public class ServingNutrient : CommonFoodNutrient
    {
        private double amount;
        private string unit;
        private CommonFoodServing serving;

        public virtual double Amount
        {
            get { return amount; }
            set
            {
                amount = value;
                OnPropertyChanged("Amount");
            }
        }

        public virtual string Unit
        {
            get { return unit; }
            set
            {
                unit = value;
                OnPropertyChanged("Unit");
            }
        }

        /// <summary>
        /// The serving this amount belongs to.
        /// </summary>
        public virtual CommonFoodServing Serving
        {
            get { return serving; }
            set
            {
                serving = value;
                OnPropertyChanged("Serving");
            }
        }

        public ServingNutrient()
        {
            // Starts Unit as empty rather than null; because it is set through the property, this
            // also raises a Unit change event.
            Unit = String.Empty;
        }

        public ServingNutrient(string name, string unit, double amount) : this()
        {
            Name = name;
            Unit = unit;
            Amount = amount;
        }

        /// <summary>
        /// Copies the nutrient's own values, keeping its ID.
        /// </summary>
        public ServingNutrient(CommonFoodNutrient nutrient) : this()
        {
            // Only the nutrient's descriptive fields are taken; Amount stays 0, Unit empty and
            // Serving null until the caller sets them.
            NutrientID = nutrient.NutrientID;
            Name = nutrient.Name;
            Description = nutrient.Description;
            URL = nutrient.URL;
            Sources = nutrient.Sources;
            RDA = nutrient.RDA;
        }

        public override string ToString()
        {
            // For a nutrient named Protein with Amount 12.5 and Unit g this gives "Protein: 12.5
            // g", with Amount formatted in the current culture.
            return String.Format("{0}: {1} {2}", Name, Amount, Unit);
        }
    }
}
