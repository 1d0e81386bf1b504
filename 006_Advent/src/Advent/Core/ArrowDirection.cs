/*
 * Names the four directions an arrow can point: up, down, left, right.
 */
namespace Advent.Core
{
    public enum ArrowDirection
    {
        Up,
        Down,
        Left,
        Right
    }
}
