/*
 * Pairs an ingredient name with an integer food id.
 */
using System;

namespace PelteDex.Shared
{
    public class USDAMapping
    {
        public string IngredientName { get; set; }
        public Int32 FoodID { get; set; }
    }
}
