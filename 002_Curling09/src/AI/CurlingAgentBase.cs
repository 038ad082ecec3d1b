using Curling09.Data;

namespace Curling09.AI
{
    /// <summary>
    /// A computer player. Shoot chooses the shot for its team's next stone and runs on the AI
    /// provider's worker thread.
    /// </summary>
    public abstract class CurlingAgentBase
    {
        /// <summary>
        /// The finer steps of the table's sweep of shots (TableShotInfoProvider): each skill level
        /// below Expert may miss the chosen shot by up to one more step of angle and of force.
        /// </summary>
        private const float ANGLE_STEP = 0.0025f;
        private const float FORCE_STEP = 2.5f;

        public Team Team { get; set; }
        public PlayStyle PlayStyle { get; set; }
        public SkillLevel SkillLevel { get; set; }

        public abstract ShotInfo Shoot();

        /// <summary>
        /// Throws the chosen shot as well as the skill level allows: Expert exactly, Intermediate
        /// within one step of angle and force, Novice within two.
        /// </summary>
        protected ShotInfo ApplySkillLevel(ShotInfo shot)
        {
            float steps = (int)SkillLevel.Expert - (int)this.SkillLevel;
            shot.Angle += (Utilities.Random * 2 - 1) * steps * ANGLE_STEP;
            shot.LinearForce += (Utilities.Random * 2 - 1) * steps * FORCE_STEP;
            return shot;
        }
    }
}
