using System;
using Microsoft.Xna.Framework;
using Curling09.Data;

namespace Curling09.AI
{
    /// <summary>
    /// Represents a shot step that places a stone within a draw target
    /// defined by a target position and extent.
    /// </summary>
    public class DrawTarget : DrawStep
    {
        /// <summary>
        /// Determines whether or not this step can be executed.
        /// </summary>
        /// <returns>True if this step is valid otherwise, false.</returns>
        public override bool Validate()
        {
            // Only valid once a target position has been assigned from outside.
            return (TargetPosition.HasValue && base.Validate());
        }


        /// <summary>
        /// When overridden in a derived class, gets the desired final
        /// resting location of the thrown stone.
        /// </summary>
        /// <param name="position">The returned position.</param>
        protected override void DetermineTarget(out Microsoft.Xna.Framework.Vector2 position)
        {
            // This step takes its target from TargetPosition, so DetermineTarget must never be
            // reached; calling it throws.
            throw new InvalidOperationException(); //not used
        }
    }
}
