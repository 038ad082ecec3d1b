/*
 * Guards one of the stones currently counting in the house by passing that stone's position to a
 * GuardStep. Validate walks the counting stones in InHouse order and reads each one's takeout
 * coverage from the cover map. It picks the first stone that is covered less than MinimumCoverage
 * and for which the action validates, and records its index in stoneIndex. PerformAction relies on
 * that index, so it must follow a successful Validate. It starts at the recorded stone and moves
 * on to later counting stones until the action succeeds.
 */
using System;
using dadooGames.AI;
using Microsoft.Xna.Framework;

namespace Curling09.AI
{
    public abstract class GuardCountingStoneBase : StepBase
    {
        protected abstract GuardStep Action { get; }
        protected const float DEFAULT_MINIMUM_COVERAGE = .3f;

        /// <summary>
        /// Stones whose coverage is at or above this value, 0.3 by default, are treated as already
        /// guarded and skipped.
        /// </summary>
        public virtual float MinimumCoverage { get; set; }
        public bool ClosestOnly { get; set; }
        protected int stoneIndex;

        public GuardCountingStoneBase()
        {
            MinimumCoverage = DEFAULT_MINIMUM_COVERAGE;
        }

        public override bool Validate()
        {
            bool valid = false;
            CurlingDecision decision = AIUtilities.CurrentDecision;
            // No counting stones means there is nothing to guard.
            if (!decision.IsCounting)
                return false;
            TraditionalMatchManager manager = decision.Manager;

            Vector2 position;
            float coverage;

            // The first Counting entries of InHouse are assumed to be the counting stones.
            for (int i = 0; i < decision.Counting; i++)
            {
                manager.ConvertToShotTablePosition(manager.InHouse[i].Position, out position);
                coverage = AIUtilities.GetStoneCoverage(position, manager.CoverMap, ShotType.Takeout);

                if (coverage < MinimumCoverage)
                {
                    Action.TargetPosition = manager.InHouse[i].Position;
                    if (Action.Validate())
                    {
                        stoneIndex = i;
                        valid = true;
                        break;
                    }
                }

                // With ClosestOnly set, the loop stops after the first stone whether or not it
                // qualified, so no later stone is tried.
                if (ClosestOnly && !valid)
                {
                    valid = false;
                    break;
                }
            }
            return valid;
        }

        public override bool PerformAction()
        {
            CurlingDecision decision = AIUtilities.CurrentDecision;
            TraditionalMatchManager manager = decision.Manager;
            while (stoneIndex < decision.Counting)
            {
                Action.TargetPosition = manager.InHouse[stoneIndex].Position;
                if (Action.PerformAction())
                    return true;
                stoneIndex++;
            }
            return false;
        }
    }
}
