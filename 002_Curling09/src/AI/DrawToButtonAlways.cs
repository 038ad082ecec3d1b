namespace Curling09.AI
{
    /// <summary>
    /// The last fallback of the rule tree: a draw to the button without the cover test, so it is
    /// thrown even when stones are in the way.
    /// </summary>
    public class DrawToButtonAlways : DrawToButton
    {
        protected override float CoverThreshold
        {
            get { return 1; }
        }
    }
}
