/*
 * Carries a recipe to be edited, plus the optional parentTab and childTab values handed to
 * EditItemEventArgs.
 */
using PelteDex.Shared;

namespace PelteDex {
    public class EditRecipeEventArgs : EditItemEventArgs {

        public IRecipe Recipe { get; set; }

        public EditRecipeEventArgs() { }
        public EditRecipeEventArgs(IRecipe recipe, int? parentTab, int? childTab)
            : base(parentTab, childTab) {
                this.Recipe = recipe;
        }
    }
}
