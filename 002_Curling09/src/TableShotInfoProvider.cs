/*
 * Builds a fixed list of shots at construction and hands them out one per call in that order. For
 * spin 5 then -5, it sweeps angles from -0.05 up to below 0.05, and for each angle velocities from
 * 275 up to below 400, with finer steps near the middle of each range.
 */
using System.Collections.Generic;
using dadooGames;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Curling09.Data;

namespace Curling09
{
    public class TableShotInfoProvider : ShotInfoProviderBase
    {
        #region Fields

        List<ShotInfo> toThrow;
        int nextIndex;

        #endregion

        #region Properties

        public PlayerIndex PlayerIndex { get; set; }

        #endregion

        #region Construction

        public TableShotInfoProvider(Game game)
            : base(game)
        {
            nextIndex = 0;

            toThrow = new List<ShotInfo>();
            ShotInfo shot;

            float[] rotationSettings = { 5.0f, -5.0f };
            foreach (float rotation in rotationSettings)
            {
                for (float angle = -0.05f; angle < 0.05f; )
                {
                    // Steps 5 up to 290, 2.5 from 290 through 352.5, then 5: 275, 280, 285, 290,
                    // 292.5, …, 350, 352.5, 357.5, …, 397.5, which is 38 velocities per angle.
                    for (float vel = 275.0f; vel < 400f; )
                    {
                        shot = new ShotInfo();
                        shot.RotationalForce = rotation;
                        shot.Angle = angle;
                        shot.LinearForce = vel;
                        toThrow.Add(shot);

                        if (vel >= 290 && vel <= 350)
                            vel += 2.5f;
                        else vel += 5f;
                    }

                    // Angles between -0.02 and 0.02 step 0.0025, the rest 0.005.
                    if (angle > -0.02f && angle < 0.02f)
                        angle += 0.0025f;
                    else angle += 0.005f;
                }
            }

            // Set once and never cleared, so a shot is always reported available.
            InputAvailable = true;
        }

        #endregion

        #region Input

        public override ShotInfo GetInputAndReset()
        {
            // nextIndex only grows; once the list is used up the indexer throws
            // ArgumentOutOfRangeException.
            var info = toThrow[nextIndex];
            nextIndex++;
            return (info);
        }

        #endregion

        #region Draw

        public override void Update(GameTime gameTime)
        {

        }

        #endregion
    }
}
