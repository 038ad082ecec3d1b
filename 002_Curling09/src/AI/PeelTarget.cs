/*
 * Peel step that is valid only when TargetPosition is set and the base checks pass;
 * DetermineTarget always throws InvalidOperationException.
 */
using System;
using Microsoft.Xna.Framework;

namespace Curling09.AI
{
    public class PeelTarget : PeelStep
    {
        public override bool Validate()
        {
            return (TargetPosition != null) && base.Validate();
        }

        protected override void DetermineTarget(out Vector2 position)
        {
            throw new InvalidOperationException();
        }
    }
}
