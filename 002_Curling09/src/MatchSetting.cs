/*
 * Configurable match settings, numbered explicitly from 1 rather than from 0.
 */
namespace Curling09
{
    public enum MatchSetting
    {
        NumberOfEnds = 1,
        NumberOfShotsPerTeam = 2,
        ShotTimeout = 3,
        FreeGuardRuleCount = 4,
        TargetMatchScoring = 5,
        AllowExtraEnds = 6
    }
}
