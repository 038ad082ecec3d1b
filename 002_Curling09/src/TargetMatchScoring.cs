/*
 * Targets-match scoring modes; Closest is 0, so it is the default.
 */
namespace Curling09
{
    public enum TargetMatchScoring
    {
        Closest = 0,
        AverageDistance
    }
}
