/*
 * A bump step whose target position must already be set: Validate fails without TargetPosition,
 * and DetermineTarget always throws.
 */
using System;
using Microsoft.Xna.Framework;

namespace Curling09.AI
{
    public class BumpTarget : BumpStep
    {       
        public override bool Validate()
        {
            return (TargetPosition.HasValue && base.Validate());
        }

        protected override void DetermineTarget(out Vector2 position)
        {
            throw new InvalidOperationException();
        }
    }
}
