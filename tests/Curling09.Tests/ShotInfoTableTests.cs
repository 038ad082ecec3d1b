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
            ShotInfoTable table = new ShotInfoTable(new Vector2(4, 40), new Point(8, 80));
            table.Initialize();

            table.BeginRecording(new ShotInfo { LinearForce = 1, RotationalForce = -1 });
            table.AddRecord(1.2f, 10.2f, 2f);
            table.AddRecord(1.3f, 10.7f, 1.5f);
            table.EndRecording();

            table.BeginRecording(new ShotInfo { LinearForce = 2, RotationalForce = 1 });
            table.AddRecord(1.1f, 10.3f, 3f);
            table.EndRecording();
            return table;
        }

        static List<float> QueryForces(ShotInfoTable table, float min, float max, RotationDirection rotation)
        {
            ShotInfoResults results = table.Query(new Vector2(1.25f, 10.25f), new Range<float>(min, max),
                RangePreference.Min, PathType.None, rotation, SequencePreference.PreferVelocity);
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
            Assert.Equal(new[] { 1f }, QueryForces(table, 1, 2.5f, RotationDirection.Either));
            Assert.Equal(new[] { 1f }, QueryForces(table, 0, 5, RotationDirection.Clockwise));
            Assert.Equal(new[] { 2f }, QueryForces(table, 0, 5, RotationDirection.CounterClockwise));
            // The upper bound is exclusive.
            Assert.Empty(QueryForces(table, 0, 2, RotationDirection.Either));
            Assert.Null(table.Query(new Vector2(3.9f, 39.9f), new Range<float>(0, 5), RangePreference.Min,
                PathType.None, RotationDirection.Either, SequencePreference.PreferVelocity));
        }

        [Fact]
        public void RecordingOutsideBeginAndEndThrows()
        {
            ShotInfoTable table = RecordTwoShots();

            Assert.Throws<InvalidOperationException>(() => table.AddRecord(1f, 1f, 1f));
            Assert.Throws<InvalidOperationException>(() => table.EndRecording());
            table.BeginRecording(new ShotInfo());
            Assert.Throws<InvalidOperationException>(() => table.BeginRecording(new ShotInfo()));
        }
    }
}
