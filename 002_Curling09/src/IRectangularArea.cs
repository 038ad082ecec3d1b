/*
 * Read-only contract for a rectangle, given by X, Y, Width and Height.
 */
namespace Curling09
{
    public interface IRectangularArea
    {
        float X { get; }
        float Y { get; }

        float Width { get; }
        float Height { get; }
    }
}
