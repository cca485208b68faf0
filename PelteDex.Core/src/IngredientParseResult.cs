/*
 * Carries two lists, error strings and recipe sections, both created empty by the constructor so
 * callers can add to them without null checks.
 */
namespace PelteDex.Core
{
    using System.Collections.Generic;

    using PelteDex.Shared;

    public class IngredientParseResult
    {
        public List<string> Errors { get; set; }
        public List<IRecipeSection> Sections { get; set; }

        public IngredientParseResult()
        {
            Errors = new List<string>();
            Sections = new List<IRecipeSection>();
        }
    }
}
