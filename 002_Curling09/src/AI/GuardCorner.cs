/*
 * Chooses a guard position near one side of the lane by trying a list of candidate points around a
 * fixed base point, in order, until one works. PerformAction resets the candidate index and calls
 * the DrawStep action once for each candidate. DetermineTarget reads that index, so it returns the
 * candidate the loop is currently on. The point is mirrored to the negative-X side when Left asks
 * for it, or at random when Left is null. Tight, Medium and High differ only in their base point.
 */
using System;
using dadooGames.AI;
using Microsoft.Xna.Framework;

namespace Curling09.AI
{
    public abstract class GuardCorner : DrawStep
    {
        protected abstract Vector2[] Positions { get; }
        /// <summary>
        /// True always mirrors the point to negative X, false always keeps the stored side, and
        /// null picks a side at random once per PerformAction.
        /// </summary>
        public bool? Left { get;set;}

        private static readonly Vector2[] TightPositions =
            Utilities.ToStoneNeighborhood(new Vector2(18, 620));
        private static readonly Vector2[] MediumPositions =
            Utilities.ToStoneNeighborhood(new Vector2(17, 600));
        private static readonly Vector2[] HighPositions =
            Utilities.ToStoneNeighborhood(new Vector2(16, 580));

        /// <summary>
        /// Guard in the corner of the lane, tight.
        /// </summary>
        public class Tight : GuardCorner
        {
            protected override Vector2[] Positions
            {
                get { return TightPositions; }
            }
        }

        /// <summary>
        /// Guard in the corner of the lane, medium distance.
        /// </summary>
        public class Medium : GuardCorner
        {
            protected override Vector2[] Positions
            {
                get { return MediumPositions; }
            }
        }

        /// <summary>
        /// Guard in the corner of the lane, 12+ feet.
        /// </summary>
        public class High : GuardCorner
        {
            protected override Vector2[] Positions
            {
                get { return HighPositions; }
            }
        }

        /// <summary>
        /// Drawn only when Left is null, so a fixed Left ignores it.
        /// </summary>
        private bool randomLeft;
        private int currentIndex;

        protected override void DetermineTarget(out Vector2 position)
        {
            position = Positions[currentIndex];
            // Mirroring negates X only, so a candidate with X = 18 becomes X = -18 and Y is
            // unchanged.
            if ((Left.HasValue && Left.Value) ||
                (!Left.HasValue && randomLeft))
                position.X *= -1;
        }

        public override bool PerformAction()
        {
            if(!Left.HasValue)
                randomLeft =  Utilities.Random < .5f;
            currentIndex = 0;
            // Candidates are tried in array order, and the first success ends the loop; if every
            // candidate fails, or the array is empty, the result is false.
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
