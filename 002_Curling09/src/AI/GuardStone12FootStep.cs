/*
 * Guard shifts tied to a cutoff 1.8288 m before the button, plus a step that guards only when
 * TargetPosition has been set.
 */
using System;
using dadooGames.AI;
using Microsoft.Xna.Framework;

namespace Curling09.AI
{
    public abstract class GuardStone12FootStep : GuardStoneTightStep
    {
        protected override void TransformTarget(ref Vector2 position)
        {
            float limit = Manager.Button.Y - Conversions.MetersToUnits(1.8288f) - 2.4f;
            // Subtracting 9.6 first lets a stone up to 9.6 units past the limit still get the full
            // COVER_SPACE shift; anything farther is set to the limit.
            if (position.Y - 9.6f <= limit)
                position.Y -= COVER_SPACE;
            else
                position.Y = limit;
        }
    }

    public class GuardTargetStone12Foot : GuardStone12FootStep
    {
        public override bool Validate()
        {
            return TargetPosition.HasValue && base.Validate();
        }

        protected override void DetermineTarget(out Vector2 position)
        {
            throw new InvalidOperationException();
        }
    }
}
