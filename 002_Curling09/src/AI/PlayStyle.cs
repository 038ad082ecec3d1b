/*
 * The AI's three play styles, from Defensive through Offensive.
 */
namespace Curling09.AI
{
    public enum PlayStyle
    {
        Defensive,
        Balanced,
        Offensive
    }
}
