using System;
using System.Linq;

namespace PelteDex.Services.Nutrition.USDA
{
    public class USDAServiceMeasurement : FoodMeasurement
    {
        /// <summary>
        /// This number is a numeric designation indicating the position in the list returned by the WebService that this measurement was provided in.
        /// This is useful only for when the USDAMeasurement has been created from a list of results, and is used as a way of efficiently looking
        /// up the nutrition details that may have already been downloaded.
        /// </summary>
        public int ResultNumber { get; set; }

        /// <summary>
        /// The full ID string that is specified by the USDA food item database.
        /// </summary>
        public string IDString { get; set; }

        public USDAServiceMeasurement() : base() { }

        public USDAServiceMeasurement(String idString)
        {
            IDString = idString;
            // Food is parsed from the ID string here, whereas the five-argument constructor leaves
            // Food unset until a caller assigns it.
            Food = USDASearchService.ParseFoodIDString(idString);
        }

        public USDAServiceMeasurement(double amount, string description, double weight, string idString, int resultNumber)
            : base(amount, description, weight)
        {
            IDString = idString;
            ResultNumber = resultNumber;
        }

        /// <summary>
        /// Copies every measurement field and shares the same Food reference instead of cloning it,
        /// so both copies point at one food object.
        /// </summary>
        public USDAServiceMeasurement Clone()
        {
            USDAServiceMeasurement replica = new USDAServiceMeasurement(Amount, Description, GramWeight, IDString, ResultNumber);
            // The five-argument constructor does not set Food, so it has to be copied over
            // separately or the replica would have none.
            replica.Food = this.Food;
            return replica;
        }
    }
}
