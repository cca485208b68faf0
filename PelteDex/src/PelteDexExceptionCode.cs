/*
 * The codes PelteDexException carries for the data layer's item errors, named for callers that
 * tell them apart: 509 when an item of that name is stored already, 521 when the item asked for
 * is not stored.
 */
namespace PelteDex
{
    public enum PelteDexExceptionCode
    {
        ItemWithNameExists = 509,
        ItemDoesNotExist = 521
    }
}
