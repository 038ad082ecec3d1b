/*
 * A guard step whose target position must already be set: Validate fails without TargetPosition,
 * and DetermineTarget always throws InvalidOperationException.
 */
using System;
using Microsoft.Xna.Framework;

namespace Curling09.AI
{
    public class GuardTargetStoneNormal : GuardStoneNormalStep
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
