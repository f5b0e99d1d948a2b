/*
 * Defines two separate int enums with the same four directions plus None, each numbered 0 to 4.
 */
namespace SuperBernieWorld
{
    public enum Direction : int
    {
        None,
        Left,
        Up,
        Right,
        Down,
    }

    public enum InputDirection : int
    {
        None,
        Left,
        Up,
        Right,
        Down,
    }
}
