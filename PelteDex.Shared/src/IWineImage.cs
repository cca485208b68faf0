/*
 * An item image for wines that can be flagged as the bottle label.
 */
using System;

namespace PelteDex.Shared
{
    public interface IWineImage : IItemImage
    {
        Boolean IsBottleLabel {
            get;
            set;
        }
    }
}
