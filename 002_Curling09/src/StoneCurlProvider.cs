/*
 * Computes the sideways curl force on a stone, plus a forward push while it is swept. This happens
 * only when the stone moves within about 11.5 degrees of straight down the sheet; otherwise the
 * force is zero. A stopped stone normalizes to NaN, fails the test and gets no force.
 */
using System;
using Microsoft.Xna.Framework;

namespace Curling09
{
    public class StoneCurlProvider : IStoneCurlProvider
    {
        private static float SWEEPING_X = 0.6f;
        private static float SWEEPING_Y = 0.1f;
        
        Vector2 sheetCurl;

        protected virtual void GetSheetCurl(Vector2 position, out Vector2 curl)
        {
            curl = Vector2.One;
        }

        public void GetStoneCurl(StonePhysics stone, float sweeping, out Microsoft.Xna.Framework.Vector2 force)
        {
            force = Vector2.Zero;

            // If stone is travelling straight down the sheet
            if (Math.Abs(Vector3.Dot(Vector3.Normalize(stone.Velocity3D), Vector3.Forward)) > .98)
            {
                // Curl grows as the stone slows and is capped at 2 (0.2 × 10). At Velocity 100 it
                // is 0.2, at 50 it is 1.6, and below about 46.4 it is 2.
                var xVel = (float)(.2 * Math.Min(10, 1 / (Math.Pow(stone.Velocity / 100f, 3))));
                // Positive spin curls toward negative X, and any spin above 1 radian counts as 1.
                var direction = stone.AngularVelocity > 0 ? -1 : 1;

                var radians = Math.Min(1.0f, Math.Abs(stone.AngularVelocity));
                force.X = 2.0f * direction * xVel * radians;
                
                GetSheetCurl(stone.Position, out sheetCurl);

                force.X = force.X * sheetCurl.X;
                if (sweeping > 0)
                {
                    // Friction carries the sign of direction, so with the default sheet curl of
                    // one it shrinks force.X by 0.6 × sweeping. A sweeping value of 1 leaves 40
                    // percent of the curl.
                    var friction = Math.Abs(force.X) * sweeping * SWEEPING_X * direction;                    
                    force.X = force.X - friction;

                    // Sweeping adds a forward push of 0.1 per unit of sweeping.
                    force.Y = sweeping * SWEEPING_Y;                    
                }
            }
        }
    }
}
