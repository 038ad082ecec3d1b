namespace Curling09
{
    /// <summary>
    /// Showing is zero, so a default ScreenState is Showing.
    /// </summary>
    public enum ScreenState
    {
        Showing = 0, // The screen is sliding into view, but is not totally visible yet.
        Visible,     // The screen is onscreen and accepting input.
        Hiding,      // The screen is sliding out of view.
        Hidden,      // The screen is not visible at all, so we don't bother updating it.
    }
}
