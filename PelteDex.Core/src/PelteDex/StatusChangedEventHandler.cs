/*
 * Declares a callback type that takes one StatusMessage and returns nothing.
 */
namespace PelteDex
{
    public delegate void StatusChangedEventHandler(StatusMessage message);
}
