namespace dadooGames.UI
{
    /// <summary>
    /// Where an element sits across the area it is placed in.
    /// </summary>
    public enum AlignmentX
    {
        Left,
        Center
    }
}
