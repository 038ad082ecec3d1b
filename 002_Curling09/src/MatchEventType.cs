/*
 * Match events a player can earn, such as draws, takeouts, raises, rule violations and end
 * results; MedalEntry pairs one with its text and a count.
 */
namespace Curling09
{
    public enum MatchEventType
    {
        DrawToButton,
        Takeout1,
        Takeout2,
        Takeout3,
        Takeout4,
        Raise1,
        Raise2,
        RaiseTakeout1,
        RaiseTakeout2,
        ShooterHogged,
        ShooterThrough,
        ShooterOffSide,
        FreeGuardViolation,
        BlankEnd,
        StealEnd,
        Biter,
        CenterGuard,
        FourOrMore,
        DrawToCover,
        Traitor
    }
}
