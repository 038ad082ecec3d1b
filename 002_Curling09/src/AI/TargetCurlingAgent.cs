using Microsoft.Xna.Framework;
using Curling09.Data;

namespace Curling09.AI
{
    /// <summary>
    /// Plays Targets matches: a draw to the current end's target, looked up in the shot table.
    /// Targets keep no cover map, so no cover test is made.
    /// </summary>
    public class TargetCurlingAgent : CurlingAgentBase
    {
        private TargetMatchManager manager;

        public TargetCurlingAgent(TargetMatchManager manager)
        {
            this.manager = manager;
        }

        /// <summary>
        /// Throws the lightest draw that comes to rest at the target; with no draw through the
        /// target in the table, an empty shot.
        /// </summary>
        public override ShotInfo Shoot()
        {
            ShotInfo shot = new ShotInfo();
            Vector2 target;
            this.manager.ConvertToShotTablePosition(this.manager.CurrentTarget.Position, out target);
            var results = this.manager.ShotInfoTable.Query(target, this.manager.GetShotTypeVelocityRange(ShotType.Draw),
                RangePreference.Short, PathType.None, RotationDirection.Either, SequencePreference.InFrontOfTarget);
            ShotInfoPath path;
            if (results != null && (path = results.Next()) != null)
                shot = path.ShotInfo;
            return ApplySkillLevel(shot);
        }
    }
}
