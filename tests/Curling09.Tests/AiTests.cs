using System;
using Curling09;
using Curling09.AI;
using Curling09.Data;
using Microsoft.Xna.Framework;
using Xunit;

namespace Curling09.Tests
{
    /// <summary>
    /// The computer player of a Traditional match, set up as the game sets it up, choosing through
    /// the rule tree (TestCurlingDecision) from a shot table of a few straight shots. The computer
    /// has the hammer, the score is level and it is neither the last rock nor the final end.
    /// </summary>
    public class AiTests : IDisposable
    {

        static readonly ShotInfo draw = new ShotInfo { LinearForce = 300, Angle = 0.01f };
        static readonly ShotInfo hitAndStick = new ShotInfo { LinearForce = 320 };
        static readonly ShotInfo takeout = new ShotInfo { LinearForce = 360 };

        readonly TraditionalMatchManager manager;
        readonly TraditionalCurlingAgent agent;

        public AiTests()
        {
            manager = TestGame.Run(g => TestGame.StartMatch(new TraditionalMatchManager(g), 4, 2));

            agent = new TraditionalCurlingAgent(manager, new TestCurlingDecision());
            agent.Team = manager.HammerTeam;
            agent.PlayStyle = PlayStyle.Balanced;
            agent.SkillLevel = SkillLevel.Expert;

            // Up the centre line: a draw that stops on the button, and two hits that pass it at
            // controlled-takeout and at takeout speed.
            NewTable(manager);
            Record(manager, draw, 0, manager.Button.Y, 60, 0);
            Record(manager, hitAndStick, 0, manager.Button.Y + 4, 50, 50);
            Record(manager, takeout, 0, manager.Button.Y + 4, 80, 80);
        }

        /// <summary>
        /// A table of buckets of about one unit over the play area, in the table's coordinates.
        /// </summary>
        static ShotInfoTable NewTable(MatchManagerBase matchManager)
        {
            ShotInfoTable shotTable = new ShotInfoTable(new Vector2(matchManager.PlayArea.Width, matchManager.PlayArea.Height),
                new Point((int)matchManager.PlayArea.Width, (int)matchManager.PlayArea.Height));
            shotTable.Initialize();
            matchManager.ShotInfoTable = shotTable;
            return shotTable;
        }

        /// <summary>
        /// Records a straight shot along x from the front of the play area to endY, a point a
        /// bucket, its speed running evenly from fromSpeed to toSpeed.
        /// </summary>
        static void Record(MatchManagerBase matchManager, ShotInfo shot, float x, float endY, float fromSpeed, float toSpeed)
        {
            float startY = matchManager.PlayArea.Y + 1;
            int steps = (int)Math.Ceiling(endY - startY);
            matchManager.ShotInfoTable.BeginRecording(shot);
            for (int i = 0; i <= steps; i++)
            {
                Vector2 position;
                matchManager.ConvertToShotTablePosition(new Vector2(x, MathHelper.Lerp(startY, endY, (float)i / steps)), out position);
                matchManager.ShotInfoTable.AddRecord(position.X, position.Y, MathHelper.Lerp(fromSpeed, toSpeed, (float)i / steps));
            }
            matchManager.ShotInfoTable.EndRecording();
        }

        public void Dispose()
        {
            TestGame.EndMatch();
        }

        [Fact]
        public void AnEmptyHouseGetsTheDrawToTheButton()
        {
            Assert.Equal(draw, agent.Shoot());
        }

        [Fact]
        public void AnOpponentStoneCountingGetsTheHitAndStick()
        {
            StonePhysics stone = Array.Find(manager.Physics, s => s.Team != agent.Team && !s.Current);
            stone.Position = manager.Button + new Vector2(0, 3);
            stone.Active = true;
            manager.InPlay.Add(stone);
            manager.InHouse.Add(stone);
            manager.Counting.Add(stone);
            // Marked in the cover map as the manager marks the stones after each shot.
            Vector2 position;
            manager.ConvertToShotTablePosition(stone.Position, out position);
            manager.CoverMap.MarkStone(position);

            Assert.Equal(hitAndStick, agent.Shoot());
        }

        [Fact]
        public void ANoviceMissesTheChosenShotByUpToTwoStepsOfTheTable()
        {
            agent.SkillLevel = SkillLevel.Novice;

            ShotInfo shot = agent.Shoot();

            Assert.NotEqual(draw, shot);
            Assert.InRange(shot.Angle, draw.Angle - 0.005f, draw.Angle + 0.005f);
            Assert.InRange(shot.LinearForce, draw.LinearForce - 5, draw.LinearForce + 5);
        }

        [Fact]
        public void TheTargetsAgentDrawsToTheEndsTarget()
        {
            TargetMatchManager targets = TestGame.Run(g => TestGame.StartMatch(new TargetMatchManager(g), 1, 1));
            NewTable(targets);
            Vector2 target = targets.CurrentTarget.Position;
            Record(targets, draw, target.X, target.Y, 60, 0);
            Record(targets, takeout, target.X, target.Y + 4, 80, 80);
            TargetCurlingAgent targetAgent = new TargetCurlingAgent(targets);
            targetAgent.Team = targets.HammerTeam;
            targetAgent.SkillLevel = SkillLevel.Expert;

            Assert.Equal(draw, targetAgent.Shoot());
        }
    }
}
