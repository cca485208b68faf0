/*
 * Pairs a numeric quantity with a unit label; the parameterless constructor starts at zero with an
 * empty unit.
 */
namespace PelteDex.Shared.Nutrition
{
    public class NutrientUnit
    {
        public string Unit;
        public double Quantity;

        public NutrientUnit()
        {
            Unit = string.Empty;
            Quantity = 0;
        }

        public NutrientUnit(string unit, double quantity)
        {
            Unit = unit;
            Quantity = quantity;
        }

        public override string ToString()
        {
            // Rounds to at most two decimals and drops trailing zeros, so 3.456 with "g" prints
            // "3.46 g".
            return Quantity.ToString("0.##") + " " + Unit;
        }
    }
}
