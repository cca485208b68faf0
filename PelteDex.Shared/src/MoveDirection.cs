/*
 * Up or Down; Up is the default value 0.
 */
namespace PelteDex.Shared
{
    public enum MoveDirection
    {
        Up,
        Down
    }
}
