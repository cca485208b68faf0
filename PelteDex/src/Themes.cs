namespace PelteDex
{
    /// <summary>
    /// The skins WinStickyFingers switches between (skin/Charcoal.xaml, skin/Shared.xaml).
    /// </summary>
    public enum Themes { Charcoal, Shared }
}
