/*
 * Handlers for the events the search windows and the item views raise to the window that hosts
 * them.
 */
using PelteDex.Shared;

namespace PelteDex
{
    /// <summary>
    /// Raised by a search window with the criteria it gathered.
    /// </summary>
    public delegate void SearchDelegate(object sender, SearchEventArgs e);

    /// <summary>
    /// Raised by a view when the user asks to go to another item, such as a paired recipe or wine.
    /// </summary>
    public delegate void RequestNavigateEventHandler(object sender, PairingTypes itemType, string itemId);
}
