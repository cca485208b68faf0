/*
 * Stand-in for Xceed DataGrid for WPF's Licenser: the stand-in needs no licence, so the key is only kept.
 */
namespace Xceed.Wpf.DataGrid
{
    public static class Licenser
    {
        public static string LicenseKey { get; set; }
    }
}
