/*
 * Checks ShotInfoTable, which records shots as runs of (x, y, velocity) points over a bucketed
 * sheet. For a target point it returns the recorded shots that pass through the target's bucket.
 * Query filters those by a velocity range and spin direction and orders them by range and sequence
 * preferences, and Next on its results yields one path at a time until null. The helpers build a 4
 * x 40 table of 8 x 80 buckets and call Initialize. They then wrap each shot's points between
 * BeginRecording and EndRecording, which must pair up.
 */
using System;
using System.Collections.Generic;
using Curling09;
using Curling09.AI;
using Curling09.Data;
using Microsoft.Xna.Framework;
using Xunit;

namespace Curling09.Tests
{
    public class ShotInfoTableTests
    {
        // A 4 x 40 sheet in 8 x 80 buckets of 0.5 x 0.5; both shots pass through bucket (2, 20).
        static ShotInfoTable RecordTwoShots()
        {
            // Buckets are 0.5 wide and 0.5 tall. So (1.2, 10.2) and (1.1, 10.3) fall in bucket (2,
            // 20), while (1.3, 10.7) falls in (2, 21).
            ShotInfoTable table = new ShotInfoTable(new Vector2(4, 40), new Point(8, 80));
            table.Initialize();

            // A Clockwise query keeps RotationalForce -1, and a CounterClockwise query keeps +1.
            table.BeginRecording(new ShotInfo { LinearForce = 1, RotationalForce = -1 });
            table.AddRecord(1.2f, 10.2f, 2f);
            table.AddRecord(1.3f, 10.7f, 1.5f);
            table.EndRecording();

            table.BeginRecording(new ShotInfo { LinearForce = 2, RotationalForce = 1 });
            table.AddRecord(1.1f, 10.3f, 3f);
            table.EndRecording();
            return table;
        }

        /// <summary>
        /// LinearForce tags each shot, so the returned list shows which shots matched and in what
        /// order.
        /// </summary>
        static List<float> QueryForces(ShotInfoTable table, float min, float max, RotationDirection rotation)
        {
            ShotInfoResults results = table.Query(new Vector2(1.25f, 10.25f), new Range<float>(min, max),
                RangePreference.Short, PathType.None, rotation, SequencePreference.None);
            List<float> forces = new List<float>();
            for (ShotInfoPath path = results.Next(); path != null; path = results.Next())
            {
                forces.Add(path.ShotInfo.LinearForce);
            }
            return forces;
        }

        [Fact]
        public void QueryReturnsTheBucketsEntriesWithinTheVelocityRangeAndRotation()
        {
            ShotInfoTable table = RecordTwoShots();

            Assert.Equal(new[] { 1f, 2f }, QueryForces(table, 0, 5, RotationDirection.Either));
            // In bucket (2, 20) shot 1 runs at 2 and shot 2 at 3, and only 2 falls in [1, 2.5).
            // Shot 1's 1.5 point lies in bucket (2, 21), so it doesn't count.
            Assert.Equal(new[] { 1f }, QueryForces(table, 1, 2.5f, RotationDirection.Either));
            Assert.Equal(new[] { 1f }, QueryForces(table, 0, 5, RotationDirection.Clockwise));
            Assert.Equal(new[] { 2f }, QueryForces(table, 0, 5, RotationDirection.CounterClockwise));
            // The upper bound is exclusive.
            Assert.Empty(QueryForces(table, 0, 2, RotationDirection.Either));
            // (3.9, 39.9) lies in bucket (7, 79), which no shot crossed. Query gives null there
            // rather than empty results.
            Assert.Null(table.Query(new Vector2(3.9f, 39.9f), new Range<float>(0, 5), RangePreference.Short,
                PathType.None, RotationDirection.Either, SequencePreference.None));
        }

        // Shots of LinearForce 1, 2, ... each recorded as its (x, y, velocity) points; the target
        // (1.25, 10.25) lies in bucket (2, 20).
        static ShotInfoTable RecordShots(params float[][] shots)
        {
            ShotInfoTable table = new ShotInfoTable(new Vector2(4, 40), new Point(8, 80));
            table.Initialize();
            for (int i = 0; i < shots.Length; i++)
            {
                table.BeginRecording(new ShotInfo { LinearForce = i + 1 });
                // Points come in triples of x, y and velocity.
                for (int j = 0; j < shots[i].Length; j += 3)
                {
                    table.AddRecord(shots[i][j], shots[i][j + 1], shots[i][j + 2]);
                }
                table.EndRecording();
            }
            return table;
        }

        static float[] Forces(ShotInfoTable table, float max, RangePreference range, SequencePreference sequence)
        {
            // The range starts at 1 and its top is exclusive. A shot that reaches the target at
            // velocity max is dropped unless Strong lifts the bound.
            ShotInfoResults results = table.Query(new Vector2(1.25f, 10.25f), new Range<float>(1, max), range,
                PathType.None, RotationDirection.Either, sequence);
            List<float> forces = new List<float>();
            for (ShotInfoPath path = results.Next(); path != null; path = results.Next())
            {
                forces.Add(path.ShotInfo.LinearForce);
            }
            return forces.ToArray();
        }

        [Fact]
        public void RangePreferenceOrdersTheMatchesByTheirWeightAtTheTarget()
        {
            // Shot n reaches the target at velocity n; left to right they lie 3, 1, 5, 2, 4.
            ShotInfoTable table = RecordShots(new[] { 1.15f, 10.2f, 1f }, new[] { 1.35f, 10.2f, 2f },
                new[] { 1.05f, 10.2f, 3f }, new[] { 1.45f, 10.2f, 4f }, new[] { 1.25f, 10.2f, 5f });

            // x from 1.05 to 1.45 all falls in bucket (2, 20). The range cuts shot 5, and None and
            // Short both list the rest slowest first.
            Assert.Equal(new[] { 1f, 2f, 3f, 4f }, Forces(table, 5, RangePreference.None, SequencePreference.None));
            Assert.Equal(new[] { 1f, 2f, 3f, 4f }, Forces(table, 5, RangePreference.Short, SequencePreference.None));
            // HouseTop lists the fastest first.
            Assert.Equal(new[] { 4f, 3f, 2f, 1f }, Forces(table, 5, RangePreference.HouseTop, SequencePreference.None));
            // CorrectWeight puts 3 first, then 4 and 2, each one away from it, then 1.
            Assert.Equal(new[] { 3f, 4f, 2f, 1f }, Forces(table, 5, RangePreference.CorrectWeight, SequencePreference.None));
            // Strong lifts the range's upper bound.
            Assert.Equal(new[] { 5f, 4f, 3f, 2f, 1f }, Forces(table, 5, RangePreference.Strong, SequencePreference.None));
        }

        [Fact]
        public void SequencePreferenceOrdersTheMatchesByWhereTheyRestOrLieAcross()
        {
            // Shot 1 stops at the target, shot 2 runs on to rest at y 12, shot 3 stops at the
            // target; left to right they lie 1, 2, 3.
            ShotInfoTable table = RecordShots(new[] { 1.1f, 8f, 5f, 1.1f, 10.1f, 1f },
                new[] { 1.2f, 10.2f, 3f, 1.2f, 12f, 1f }, new[] { 1.4f, 10.3f, 2f });

            // At the target shots 1, 2 and 3 run at 1, 3 and 2, so Short gives 1, 3, 2.
            Assert.Equal(new[] { 1f, 3f, 2f }, Forces(table, 10, RangePreference.Short, SequencePreference.None));
            // Only shot 2 rests beyond the target, at y 12. So BehindTarget puts it first and
            // keeps Short's order for the rest.
            Assert.Equal(new[] { 2f, 1f, 3f }, Forces(table, 10, RangePreference.Short, SequencePreference.BehindTarget));
            // InFrontOfTarget puts first the two shots that stop in bucket (2, 20), here fastest
            // first as HouseTop orders them. For Second below, only shot 3, at x 1.4, lies at or
            // past x 1.25.
            Assert.Equal(new[] { 3f, 1f, 2f }, Forces(table, 10, RangePreference.HouseTop, SequencePreference.InFrontOfTarget));
            // Second starts at the first match at or past the target X, then alternates.
            Assert.Equal(new[] { 3f, 2f, 1f }, Forces(table, 10, RangePreference.Short, SequencePreference.Second));

            // With the range [0, 2) only shot 1, at velocity 1, qualifies. Asked for a swung path
            // it comes back Backwards, running from its x at the target's y to its earlier point
            // at y 8.
            ShotInfoPath swung = table.Query(new Vector2(1.25f, 10.25f), new Range<float>(0, 2), RangePreference.Short,
                PathType.Swung, RotationDirection.Either, SequencePreference.None).Next();
            Assert.Equal(PathType.Backwards, swung.PathType);
            Assert.Equal(new[] { new Vector2(1.1f, 10.25f), new Vector2(1.1f, 8f) }, swung.Path);
        }

        [Fact]
        public void RecordingOutsideBeginAndEndThrows()
        {
            ShotInfoTable table = RecordTwoShots();

            // Recording calls outside a Begin–End pair throw InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => table.AddRecord(1f, 1f, 1f));
            Assert.Throws<InvalidOperationException>(() => table.EndRecording());
            // Leaves a recording open, so a second BeginRecording throws.
            table.BeginRecording(new ShotInfo());
            Assert.Throws<InvalidOperationException>(() => table.BeginRecording(new ShotInfo()));
        }
    }
}
