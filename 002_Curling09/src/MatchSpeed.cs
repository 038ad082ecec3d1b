/*
 * Match pace option; Normal is 0, so it is the default value.
 */
namespace Curling09
{
    public enum MatchSpeed
    {
        Normal = 0,
        Slower,
        Faster
    }
}
