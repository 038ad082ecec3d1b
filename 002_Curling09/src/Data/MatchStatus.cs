namespace Curling09.Data
{
    public enum MatchStatus
    {
        New,
        InProgress,
        Complete,
        /// <summary>
        /// The managers' name for New: teams and settings may still change.
        /// </summary>
        Ready = New
    }
}
