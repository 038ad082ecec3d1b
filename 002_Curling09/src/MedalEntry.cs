/*
 * One medal row that pairs a match event with its display text and a count.
 */
namespace Curling09
{
    public struct MedalEntry
    {
        public MatchEventType Medal;
        public string Text;
        public int Count;
    }
}
