/*
 * Shared helpers: a random float, containment tests for rectangles and circles, a five-point set
 * around a stone position, and the default name for each local controller.
 */
using System;
using Microsoft.Xna.Framework;
using System.Xml.XPath;

namespace Curling09
{
    public static class Utilities
    {
        private static Random random = new Random();

        #region Properties

        public static float Random
        {
            // NextDouble gives a value in [0, 1).
            get { return (float)random.NextDouble(); }
        }

        #endregion

        #region Methods

        public static ContainmentType Contains(IRectangularArea r1, IRectangularArea r2)
        {
            ContainmentType intersectionType = ContainmentType.Disjoint;

            // The overlap test uses strict comparisons, so rectangles that only touch along an
            // edge count as Disjoint.
            if (r2.X < r1.X + r1.Width &&
                r1.X < r2.X + r2.Width &&
                r2.Y < r1.Y + r1.Height &&
                r1.Y < r2.Y + r2.Height)
            {
                // The containment test is inclusive, so r2 lying exactly on r1's edges still
                // counts as Contains.
                if (r1.X <= r2.X && r1.Y <= r2.Y &&
                    r2.X + r2.Width <= r1.X + r1.Width &&
                    r2.Y + r2.Height <= r1.Y + r1.Height)
                    intersectionType = ContainmentType.Contains;
                else
                    intersectionType = ContainmentType.Intersects;
            }

            return intersectionType;
        }

        public static ContainmentType Contains(ICircularArea c1, ICircularArea c2, out float distance)
        {
            // The distance between centers is set on every path, even when the circles are
            // disjoint.
            distance = (c1.Center - c2.Center).Length();

            ContainmentType intersectionType = ContainmentType.Disjoint;
            // Circles that just touch count as intersecting.
            if (distance <= c1.Radius + c2.Radius)
            {
                // Contains needs c1 to be strictly larger, so two equal circles with the same
                // center give Intersects, not Contains.
                if (c1.Radius > c2.Radius && distance + c2.Radius <= c1.Radius)
                    intersectionType = ContainmentType.Contains;
                else
                    intersectionType = ContainmentType.Intersects;
            }

            return intersectionType;
        }

        public static Vector2[] ToStoneNeighborhood(Vector2 position)
        {
            // Returns the center plus four diagonal points 3.6 away on each axis; (0, 0) gives
            // (3.6, -3.6), (3.6, 3.6), (-3.6, -3.6) and (-3.6, 3.6).
            float offset = 3.6f;
            return new Vector2[]
            {
                position,
                new Vector2(position.X + offset, position.Y - offset),
                new Vector2(position.X + offset, position.Y + offset),
                new Vector2(position.X - offset, position.Y - offset),
                new Vector2(position.X - offset, position.Y + offset)
            };
        }

        public static string GetLocalPlayerName(PlayerIndex index)
        {
            string name = null;
            // Each controller index maps to its own default name resource.
            switch (index)
            {
                case PlayerIndex.One:
                    name = Resources.DefaultLocal1;
                    break;
                case PlayerIndex.Two:
                    name = Resources.DefaultLocal2;
                    break;
                case PlayerIndex.Three:
                    name = Resources.DefaultLocal3;
                    break;
                case PlayerIndex.Four:
                    name = Resources.DefaultLocal4;
                    break;
            }
            return name;
        }

        #endregion
    }
}
