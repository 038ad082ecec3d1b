using System;
using Microsoft.Xna.Framework;
using Curling09.Data;

namespace Curling09.AI
{
    /// <summary>
    /// Describes a step in which an AIShot attempts to lie shot behind the target stone, previously chosen/set by another step.
    /// </summary>
    public class DrawBehindTargetStone : DrawBehindStoneStep
    {
        public override bool Validate()
        {
            // Needs a target position already set by an earlier step.
            return this.TargetPosition.HasValue && base.Validate();
        }

        protected override void DetermineTarget(out Vector2 position)
        {
            throw new InvalidOperationException();
        }
    }
}
