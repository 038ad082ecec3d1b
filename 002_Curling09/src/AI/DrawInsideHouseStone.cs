using System;
using Microsoft.Xna.Framework;

namespace Curling09.AI
{
    /// <summary>
    /// Represents a shot step that places a stone within the House in
    /// line with the opponents stone that is closest to the target.
    /// </summary>
    public class DrawInsideHouseStone : OpponentHouseStoneBase
    {
        private ShotLookupStep action;


        /// <summary>
        /// Gets the action that will be performed by this step.
        /// </summary>
        protected override ShotLookupStep Action
        {
            get { return action; }
        }


        /// <summary>
        /// Initializes a new instance of the DrawInsideHouseStone class.
        /// </summary>
        public DrawInsideHouseStone()
        {
            action = new DrawInsideTargetStone();
            // Only the opponent stone closest to the target is considered.
            this.ClosestOnly = true;
        }
    }
}
