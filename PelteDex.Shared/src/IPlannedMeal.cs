/*
 * A recipe scheduled for a date and a meal time with a servings count, comparable for ordering.
 * ScaledRecipe is read-only.
 */
using System;

namespace PelteDex.Shared
{
	public interface IPlannedMeal : IComparable<IPlannedMeal>, IComparable, IDbItem
	{
		string MealID { get; set; }

		IRecipe Recipe { get; set; }
		IRecipe ScaledRecipe { get; }

		Double Servings { get; set; }

		DateTime Date { get; set; }
		Constants.MealTimes MealTime { get; set; }

        new IPlannedMeal Clone();
    }
}
