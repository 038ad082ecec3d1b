namespace dadooGames.UI
{
    /// <summary>
    /// The way a list item scrolls.
    /// </summary>
    public enum Direction
    {
        Up,
        Down,
        Vertical
    }
}
