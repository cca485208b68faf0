/*
 * Extends a food measurement with a USDA result number and food ID string, both serialized as data
 * contract members. The ID-string constructor derives Food by parsing it, but the full constructor
 * leaves Food unset.
 */
using System.Runtime.Serialization;

namespace PelteDex.Shared.Nutrition.USDA
{
    [DataContract]
    public class USDAServiceMeasurement : FoodMeasurement
    {
        [DataMember]
        public int ResultNumber { get; set; }
        [DataMember]
        public string IDString { get; set; }

        public USDAServiceMeasurement() {}

        public USDAServiceMeasurement(string idString)
        {
            IDString = idString;
            Food = USDA.USDAUtils.ParseFoodIDString(idString);
        }

        public USDAServiceMeasurement(double amount, string description, double weight, string idString, int resultNumber)
            : base(amount, description, weight)
        {
            IDString = idString;
            ResultNumber = resultNumber;
        }

        public USDAServiceMeasurement Clone()
        {
            // Food is assigned after construction and shares the same instance with the original.
            return new USDAServiceMeasurement(Amount, Description, GramWeight, IDString, ResultNumber)
                {
                    Food = Food
                };
        }
    }
}
