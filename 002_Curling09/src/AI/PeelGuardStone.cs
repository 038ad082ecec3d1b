namespace Curling09.AI
{
    /// <summary>
    /// Peels an opponent's guard: TakeoutGuardStone with a peel, so it too is ruled out while the
    /// free guard rule is in force.
    /// </summary>
    public class PeelGuardStone : TakeoutGuardStone
    {
        private ShotLookupStep action = new PeelTarget();

        protected override ShotLookupStep Action { get { return this.action; } }
    }
}
