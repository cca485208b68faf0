/*
 * Lets a recipe act as a pairing, with ItemID mapped onto the recipe's ID.
 */
using PelteDex.Core;
using PelteDex.Shared;
using Galrador;

namespace PelteDex
{
    public class ObservableRecipePairing : ObservableRecipe, IDbPairing
    {
        public string ItemID
        {
            get { return ID; }
            set { ID = value; }
        }

        public IDbPairing Clone()
        {
            // Cloning copies the recipe, and then the copy constructor copies it again as a
            // pairing.
            var recipe = base.Clone();
            return new ObservableRecipePairing(recipe);
        }

        public ObservableRecipePairing(IDbPairing basePair) : base((IRecipe)basePair) {}

        public ObservableRecipePairing(IRecipe recipe) : base(recipe) {}
    }
}
