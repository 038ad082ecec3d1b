using System;
using System.Collections.Generic;
using Curling09;
using Curling09.AI;
using Curling09.Data;
using Microsoft.Xna.Framework;
using Xunit;

namespace Curling09.Tests
{
    /// <summary>
    /// The generated AI/lookuptable, loaded through the game's reader as a match screen loads it,
    /// asked the queries the computer player makes; the shot each answer names is thrown as a match
    /// throws it, on an empty sheet.
    /// </summary>
    public class LookupTableTests : IDisposable
    {
        static readonly float houseRadius = Conversions.MetersToUnits(1.8288f);

        readonly TraditionalMatchManager manager;

        public LookupTableTests()
        {
            manager = TestGame.Run(g =>
            {
                TraditionalMatchManager started = TestGame.StartMatch(new TraditionalMatchManager(g), 1, 1);
                started.ShotInfoTable = g.Content.Load<ShotInfoTable>("AI/lookuptable");
                return started;
            });
        }

        public void Dispose()
        {
            TestGame.EndMatch();
        }

        /// <summary>
        /// The first path the table offers for the target, asked as ShotLookupStep asks.
        /// </summary>
        ShotInfoPath Query(Vector2 target, ShotType type, RangePreference rangePreference)
        {
            Vector2 position;
            manager.ConvertToShotTablePosition(target, out position);
            ShotInfoResults results = manager.ShotInfoTable.Query(position, manager.GetShotTypeVelocityRange(type),
                rangePreference, PathType.Swung, RotationDirection.Either, SequencePreference.None);
            Assert.NotNull(results);
            ShotInfoPath path = results.Next();
            Assert.NotNull(path);
            return path;
        }

        /// <summary>
        /// Shoots the current stone and runs the match's frames until the shot is complete; the
        /// stone's position and speed each frame, the last where it came to rest.
        /// </summary>
        List<Vector3> Throw(ShotInfo shot)
        {
            return TestGame.Run(g =>
            {
                GameTime frame = new GameTime(TimeSpan.Zero, g.TargetElapsedTime);
                StonePhysics stone = manager.CurrentStone;
                List<Vector3> path = new List<Vector3>();
                manager.Shoot(shot);
                while (manager.ShotInprogress)
                {
                    path.Add(new Vector3(stone.Position, stone.Velocity));
                    manager.Update(frame);
                }
                return path;
            });
        }

        /// <summary>
        /// The frame at which the stone passed nearest the point.
        /// </summary>
        static Vector3 Nearest(List<Vector3> path, Vector2 point)
        {
            Vector3 nearest = path[0];
            foreach (Vector3 frame in path)
            {
                if (Vector2.Distance(new Vector2(frame.X, frame.Y), point) < Vector2.Distance(new Vector2(nearest.X, nearest.Y), point))
                {
                    nearest = frame;
                }
            }
            return nearest;
        }

        [Fact]
        public void TheDrawToTheButtonComesToRestInTheHouse()
        {
            // DrawToButton's query: draw weight, the bucket's order.
            ShotInfoPath path = Query(manager.Button, ShotType.Draw, RangePreference.None);

            List<Vector3> thrown = Throw(path.ShotInfo);

            Vector3 rest = thrown[thrown.Count - 1];
            Assert.True(Vector2.Distance(new Vector2(rest.X, rest.Y), manager.Button) < houseRadius, "rests at " + rest);
        }

        [Fact]
        public void TheTakeoutPassesTheHouseStoneAtTakeoutWeight()
        {
            // TakeoutStep's query for a stone two stone widths beside the button: the point a
            // radius in front of it, the top of the takeout range first.
            Vector2 stone = manager.Button + new Vector2(2 * StonePhysics.DIAMETER, 0);
            ShotInfoPath path = Query(stone - new Vector2(0, StonePhysics.RADIUS), ShotType.Takeout, RangePreference.HouseTop);

            Vector3 nearest = Nearest(Throw(path.ShotInfo), stone);

            Assert.True(Math.Abs(nearest.X - stone.X) < StonePhysics.RADIUS, "passes at " + nearest);
            Range<float> takeout = manager.GetShotTypeVelocityRange(ShotType.Takeout);
            Assert.InRange(nearest.Z, takeout.Min, takeout.Max);
        }
    }
}
