/*
 * The AI's three skill levels, ordered from Novice up to Expert.
 */
namespace Curling09.AI
{
    public enum SkillLevel
    {
        Novice,
        Intermediate,
        Expert
    }
}
