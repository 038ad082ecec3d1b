namespace Curling09.AI
{
    /// <summary>
    /// This restricts candidate guards to the opponents' stones.
    /// </summary>
    public abstract class OpponentGuardStoneBase : GuardStoneBase
    {
        public OpponentGuardStoneBase()
            : base()
        {
            OwnGuardsOnly = false;
            OpponentGuardsOnly = true;
        }
    }
}
