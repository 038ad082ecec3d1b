namespace dadooGames.UI
{
    /// <summary>
    /// Where an element sits down the area it is placed in.
    /// </summary>
    public enum AlignmentY
    {
        Top,
        Middle,
        Bottom
    }
}
