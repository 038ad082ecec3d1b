using System;
using Microsoft.Xna.Framework;

namespace Curling09.AI
{
    /// <summary>
    /// Abstract class that represents drawing and freezing to a stone.
    /// </summary>
    public abstract class FreezeToStoneStep : DrawStep
    {
		const float STONE_RADIUS = 2.4f;

        protected override void TransformTarget(ref Vector2 position)
        {
            // Aims two radii (4.8 units) short of the target along Y, so the thrown stone comes to
            // rest touching it.
            position.Y -= STONE_RADIUS * 2;
        }
    }

    /// <summary>
    /// Describes a step in which an AIShot attempts to freeze to the target stone, previously chosen/set by another step.
    /// </summary>
    public class FreezeToTargetStone : FreezeToStoneStep
    {
        public override bool Validate()
        {
            // The target position must already be set by an earlier step; this step cannot choose
            // one itself.
            return this.TargetPosition.HasValue && base.Validate();
        }

        protected override void DetermineTarget(out Vector2 position)
        {
            // Never reached while Validate requires TargetPosition to be set.
            throw new InvalidOperationException();
        }
    }
}
