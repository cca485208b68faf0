/*
 * Mixing methods; None is the last member, so the default value 0 is Shake.
 */
namespace PelteDex.Shared
{
    public enum MixMethod
    {
        Shake,
        Stir,
        Strain,
        Mixer,
        None
    }
}
