using System;

namespace PelteDex.Services.Nutrition
{
    /// <summary>
    /// A quantity paired with its unit label. Both are public fields, so summing code can change
    /// Quantity in place.
    /// </summary>
    public class NutrientUnit
    {
        public String Unit;
        public double Quantity;

        public NutrientUnit()
        {
            Unit = String.Empty;
            Quantity = 0;
        }

        public NutrientUnit(string unit, double quantity)
        {
            Unit = unit;
            Quantity = quantity;
        }

        public override string ToString()
        {
            // Prints up to two decimal places with trailing zeros dropped: 2.5 shows as "2.5 g"
            // and 3.456 shows as "3.46 g".
            return Quantity.ToString("0.##")+" "+Unit;
        }
    }
}
