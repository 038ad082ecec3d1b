using System;
using System.Linq;
using dadooGames.AI;
using Microsoft.Xna.Framework;

namespace Curling09.AI
{
    public static class AIUtilities
    {
        /// <summary>
        /// Steps read this shared static decision, so it must be set before they validate.
        /// </summary>
        public static CurlingDecision CurrentDecision
        {
            get;
            set;
        }

        /// <summary>
        /// Passes only if every tested point's coverage is at or below threshold. A point exactly
        /// at threshold still passes.
        /// </summary>
        public static bool CoverTest(ShotInfoPath path, CoverMap map, float threshold, ShotType shotType, float skipAtTarget)
        {
            // Only backwards paths are accepted. Any other type throws.
            if (path.PathType != PathType.Backwards)
                throw new InvalidOperationException("PathType must be backwards");

            // skip the first x feet (easier than just dealing with last unit since config defines value in meters)
            int start = (int)Math.Ceiling(skipAtTarget * 2);
            
            // Starts after ceil(skipAtTarget * 2) points, e.g. 1.2 skips 3. Any single point over
            // threshold fails the test, and an empty remainder passes.
            for (int j = start; j < path.Path.Count; j++)
            {
                // Dont need to check if within path corridor - as path is calculated discretely and always
                // ends at a specific point.
                // This may result in a stone being just outside the width of the path, but the next tested path
                // will make up for that small gap (increasing the cover test)
                if (map.GetCoverage(path.Path[j], shotType) > threshold)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Our estimate of the cover (amount a stone is covered)
        /// </summary>
        /// <returns>0 to 1; 0 = none covered, 1 = completely covered</returns>
        public static float GetStoneCoverage(Vector2 position, CoverMap map, ShotType shotType)
        {
                // Offset the shot table position of the stone to the backwards
                // position where the stone would be guarding well
            position.Y -= 2.4f;

                // Get the cover of this position using the map
            float cover = map.GetCoverage(position, shotType);
                
                // Only if at least halfway covered should we consider it as not showing; otherwise
                // it completely shows.
            cover = MathHelper.Max(0, cover - .5f * .96f) * 2;

                // If greater than one, it is fully covered
            return cover > 1.0f ? 1.0f : cover;
        }
    }
}
