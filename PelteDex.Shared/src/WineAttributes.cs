/*
 * Flags for wine character: None is 0, and Fruity combined with Mellow gives 3.
 */
using System;

namespace PelteDex.Shared
{
    [Flags]
    public enum WineAttributes
    {
        None   = 0,
        Fruity = 1,
        Mellow = 2
    }
}
