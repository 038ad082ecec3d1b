using Curling09.Data;

namespace Curling09.AI
{
    /// <summary>
    /// Plays Traditional and Skins matches by running its decision tree on the manager's stones.
    /// </summary>
    public class TraditionalCurlingAgent : CurlingAgentBase
    {
        private TraditionalMatchManager manager;
        private CurlingDecision decision;

        public TraditionalCurlingAgent(TraditionalMatchManager manager, CurlingDecision decision)
        {
            this.manager = manager;
            this.decision = decision;
        }

        /// <summary>
        /// The result is cleared first, so a decision that finds no shot throws an empty one
        /// rather than the previous stone's.
        /// </summary>
        public override ShotInfo Shoot()
        {
            this.decision.Manager = this.manager;
            this.decision.Agent = this;
            this.decision.Result = new ShotInfo();
            this.decision.Act();
            return ApplySkillLevel(this.decision.Result);
        }
    }
}
