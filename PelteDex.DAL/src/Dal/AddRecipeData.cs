/*
 * Holds recipe categories and measurement and ingredient strings together, with the constructor
 * starting each list empty, not null.
 */
using System.Collections.Generic;
using PelteDex.Shared;

namespace PelteDex.Dal
{
    public class AddRecipeData
    {
        public List<IRecipeCategory> Categories { get; set; }
        public List<string> Measurements { get; set; }
        public List<string> Ingredients { get; set; }

        /// <summary>
        /// Callers can call Add at once without null checks.
        /// </summary>
        public AddRecipeData()
        {
            Categories = new List<IRecipeCategory>();
            Measurements = new List<string>();
            Ingredients = new List<string>();
        }
    }

}
