namespace Curling09.Data
{
    public enum MatchStatus
    {
        New,
        InProgress,
        Complete
    }
}
