using System;
using Microsoft.Xna.Framework;
using Curling09.Data;
using dadooGames;

namespace Curling09
{
    /// <summary>
    /// Represents a tutorial step appropriate for a full shot guard/hit stage.
    /// </summary>
    public class GuardFullShotTutorialStep : FullShotTutorialStep
    {
        /// <summary>
        /// Occurs when this step is being reset.
        /// </summary>
        public event EventHandler Resetting;


        /// <summary>
        /// Called when a shot has been completed.
        /// </summary>
        /// <param name="args">Information about the shot that was completed.</param>
        protected override bool OnShotCompleted(EventArgs<Shot> args)
        {
            bool result = true;

            StonePhysics stone = MatchManager.Physics[args.Target.Stone.Sequence];
            if (Utilities.Contains(MatchManager.PlayArea, stone) == Microsoft.Xna.Framework.ContainmentType.Contains)
            {
                float distanceFromCenter;
                if (Utilities.Contains(MatchManager.HouseArea, stone, out distanceFromCenter) == ContainmentType.Disjoint)
                {
                    // The 2.4 margin is compared against the stone's centre Y, so the stone's full
                    // body must be short of the house centre.
                    if (stone.Position.Y + StonePhysics.RADIUS < MatchManager.HouseArea.Center.Y)
                    {
                        result = false;
                    }
                }
            }

            return result;
        }


        /// <summary>
        /// Resets the state of the step.
        /// </summary>
        public override void Reset()
        {
            // Listeners run before the base reset, so they still see the step's state from before
            // the reset.
            if (Resetting != null) Resetting(this, EventArgs.Empty);
            base.Reset();
        }
    }
}
