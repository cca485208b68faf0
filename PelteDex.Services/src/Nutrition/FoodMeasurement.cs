#region

using System.ComponentModel;
using PelteDex.Services.Nutrition;

#endregion

namespace PelteDex.Services.Nutrition
{
    public partial class FoodMeasurement : IFoodMeasurement, INotifyPropertyChanged
    {
        public FoodMeasurement()
        {
            Amount = 0;
            GramWeightPerServing = 0;
            Description = string.Empty;
        }

        public FoodMeasurement(double amount, string description, double gramWeightPerSeving)
        {
            Amount = amount;
            Description = description;
            GramWeightPerServing = gramWeightPerSeving;
        }

        #region Properties

        public double GramWeight
        {
            get { return GramWeightPerServing*Amount; }
        }

        /// <summary>
        /// Label cases: no description gives "2 (240g)" or just "240g" when Amount &lt;= 0; with a
        /// description and Amount &gt; 0, "2 x cup (480g)".
        /// </summary>
        public string ServingSize
        {
            get
            {
                string servingDesc = null;
                if (string.IsNullOrEmpty(Description))
                {
                    if (Amount > 0)
                        servingDesc = Amount.ToString("0.##");
                }
                else if (Amount > 0)
                {
                    servingDesc = string.Format("{0} x {1}", Amount, Description);
                }
                else
                {
                    // With a description but Amount <= 0, the food's name stands in as the label,
                    // so Food must be set here.
                    servingDesc = Food.Name;
                }

                // With no label text the weight stands alone without parentheses, e.g. "0g".
                string measurement = servingDesc == null
                                         ? GramWeight.ToString("0.#") + "g"
                                         : string.Format(" ({0:0.#}g)", GramWeight);

                return servingDesc + measurement;
            }
        }

        #endregion

        public virtual FoodMeasurement Clone()
        {
            var fm = new FoodMeasurement(Amount, Description, GramWeightPerServing);
            // Food is cloned too, so the copy does not share its food with the source.
            fm.Food = Food.Clone();
            return fm;
        }
    }
}
