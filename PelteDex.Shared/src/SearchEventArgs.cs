using System;
using System.Collections.Generic;

namespace PelteDex.Shared
{
    /// <summary>
    /// The criteria of a search for recipes or wines.
    /// </summary>
    public class SearchEventArgs : EventArgs
    {
        public enum FilterType
        {
            StartsWith,
            EndsWith,
            Contains,
            ContainsWord
        }

        public string Name { get; set; }

        public FilterType NameFilterType { get; set; }

        public string Author { get; set; }

        public FilterType AuthorFilterType { get; set; }

        /// <summary>
        /// The lowest rating wanted; 0 for any.
        /// </summary>
        public int Rating { get; set; }

        /// <summary>
        /// The IDs of the categories wanted; null for any.
        /// </summary>
        public List<string> Categories { get; set; }

        /// <summary>
        /// A term searched for in every field.
        /// </summary>
        public string GlobalSearch { get; set; }

        public virtual PairingTypes SearchType
        {
            get { return PairingTypes.Recipe; }
        }

        public SearchEventArgs()
        {
            Name = String.Empty;
            NameFilterType = FilterType.Contains;
            Author = String.Empty;
            AuthorFilterType = FilterType.Contains;
        }
    }

    /// <summary>
    /// The criteria of a recipe search.
    /// </summary>
    public class RecipeSearchEventArgs : SearchEventArgs
    {
        /// <summary>
        /// Ingredient names the recipes must contain.
        /// </summary>
        public List<string> Ingredients { get; set; }

        public int MinIngredients { get; set; }

        public int MaxIngredients { get; set; }

        public Allergens SpecialDiets { get; set; }

        /// <summary>
        /// True when the ingredient criteria are to be applied: some ingredients are named.
        /// </summary>
        public bool AreIngredientsValid
        {
            get { return Ingredients != null && Ingredients.Count > 0; }
        }

        public RecipeSearchEventArgs()
        {
            Ingredients = new List<string>();
            SpecialDiets = Allergens.None;
        }
    }
}
