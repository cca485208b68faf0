/*
 * Carries a wine to be edited, plus the optional parentTab and childTab values handed to
 * EditItemEventArgs.
 */
using PelteDex.Shared;
using Galrador.WPF;

namespace PelteDex {
    public class EditWineEventArgs : EditItemEventArgs {

        public IWine Wine { get; set; }

        public EditWineEventArgs() { }
        public EditWineEventArgs(IWine wine, int? parentTab, int? childTab)
            : base(parentTab, childTab) {
                this.Wine = wine;
        }
    }
}
