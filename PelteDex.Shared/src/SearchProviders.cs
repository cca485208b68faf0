/*
 * Sources a search can use, numbered 0 to 4 in the order they are declared.
 */
namespace PelteDex.Shared
{
    public enum SearchProviders
    {
        fatSecret,
        Database,
        Local,
        WineDotCom,
        Snooth
    }
}
