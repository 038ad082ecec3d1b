/*
 * The four shot types; CoverMap.GetCoverage maps each one to a cover flag.
 */
namespace Curling09.AI
{
    public enum ShotType
    {
        Draw,        
        Raise,
        ControlledTakeout,
        Takeout
    }
}
