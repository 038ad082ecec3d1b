/*
 * Provides the base guard shots built on DrawStep. None of them is allowed on the last rock.
 * GuardStoneTightStep moves a target stone's position toward smaller Y by a fixed cover space.
 * GuardStoneNormalStep does the same but clamps the result to a limit measured from the button.
 * The file also holds a draw-behind-guard step restricted to stones near the center line, and
 * GuardCenter, which tries candidate points on the center line one after another.
 */
using System;
using Microsoft.Xna.Framework;

namespace Curling09.AI
{
    public abstract class GuardStep : DrawStep
    {
        protected override float CoverIgnoreStones
        {
            get { return 1.0f; }
        }

        public override bool Validate()
        {
            // The last rock is rejected before any of the base draw checks run.
            if (AIUtilities.CurrentDecision.LastRock)
                return false;
            return base.Validate();
        }
    }

    public abstract class GuardStoneTightStep : GuardStep
    {
        protected const float COVER_SPACE = 26.400002f;

        protected override void TransformTarget(ref Vector2 position)
        {
            // The shift is always the full 26.4 units, wherever the stone lies.
            position.Y -= COVER_SPACE;
        }
    }

    public abstract class GuardStoneNormalStep : GuardStoneTightStep
    {
        protected override void TransformTarget(ref Vector2 position)
        {
            // The limit is the button's Y minus 1.8288 m (six feet), converted to units, minus
            // COVER_SPACE. A stone at limit − 10 is moved to limit − 36.4. A stone at limit + 10
            // is placed exactly at the limit, so the guard never lands past it.
            float limit = Manager.Button.Y - Conversions.MetersToUnits(1.8288f) - COVER_SPACE;
            if (position.Y <= limit)
                position.Y -= COVER_SPACE;
            else
                position.Y = limit;
        }
    }

    public class DrawBehindGuardStoneToTeeLine : GuardStoneBase
    {
        private ShotLookupStep action = new DrawBehindTargetStoneToTeeLine();
        protected override ShotLookupStep Action
        {
            get { return action; }
        }

        protected override bool ValidateStoneAsTarget(StonePhysics stone)
        {
            // The cutoff applies to both sides, because the absolute X is compared.
            return Math.Abs(stone.Position.X) < DrawBehindGuardStone.X_CUTOFF;
        }
    }

    /// <summary>
    /// See useable derived types.
    /// </summary>
    public abstract class GuardCenter : DrawStep
    {
        private static readonly Vector2[] TightPositions =
            Utilities.ToStoneNeighborhood(new Vector2(0, 620));
        private static readonly Vector2[] MediumPositions =
            Utilities.ToStoneNeighborhood(new Vector2(0, 600));
        private static readonly Vector2[] HighPositions =
            Utilities.ToStoneNeighborhood(new Vector2(0, 580));

        /// <summary>
        /// Guard in the center of the lane, tight.
        /// </summary>
        public class Tight : GuardCenter
        {
            protected override Vector2[] Positions
            {
                get { return TightPositions; }
            }
        }

        /// <summary>
        /// Guard in the center of the lane, medium distance.
        /// </summary>
        public class Medium : GuardCenter
        {
            protected override Vector2[] Positions
            {
                get { return MediumPositions; }
            }
        }

        /// <summary>
        /// Guard in the center of the lane, 12+ feet.
        /// </summary>
        public class High : GuardCenter
        {
            protected override Vector2[] Positions
            {
                get { return HighPositions; }
            }
        }

        protected abstract Vector2[] Positions { get; }

        private int currentIndex;

        protected override void DetermineTarget(out Vector2 position)
        {
            // Unlike the corner guards, center positions are never mirrored.
            position = Positions[currentIndex];
        }

        public override bool PerformAction()
        {
            currentIndex = 0;
            // Candidates are tried in order, the first success returns true, and an exhausted or
            // empty list returns false.
            while (currentIndex < Positions.Length)
            {
                if (base.PerformAction())
                    return true;
                currentIndex++;
            }
            return false;
        }
    }
}
