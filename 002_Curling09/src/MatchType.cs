/*
 * The kinds of match: tutorial, practice, traditional, targets and skins.
 */
namespace Curling09
{
    public enum MatchType
    {
        Tutorial,
        Practice,
        Traditional,
        Targets,
        Skins
    }
}
