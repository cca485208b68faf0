/*
 * Kinds of transferred file; None means no type was determined.
 */
namespace PelteDex.Mobile.Sync
{
    public enum FileType
    {
        None = 0,
        Database = 1,
        Snapshot = 2,
        Icon = 3
    }
}
