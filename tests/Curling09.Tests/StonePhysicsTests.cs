using System;
using Curling09;
using Curling09.Data;
using FarseerGames.FarseerPhysics;
using Microsoft.Xna.Framework;
using Xunit;

namespace Curling09.Tests
{
    /// <summary>
    /// Stones driven as MatchManagerBase drives them: its simulator settings and, each 16 ms frame
    /// at normal speed, the curl applied twice while the stone has not collided, two simulator
    /// steps and then each active stone's own update.
    /// </summary>
    public class StonePhysicsTests : IDisposable
    {
        // StonePhysics reads the takeout speed from ScreenManager.Current.MatchManager, which the
        // game applies as MainScreen does; the stone only gives the physics its team and number.
        static readonly Stone stone = StartMatch();

        static readonly Vector2 tee = new Vector2(0, Conversions.MetersToUnits(44.51f - 3.05f - 1.83f));
        static readonly float houseRadius = Conversions.MetersToUnits(1.8288f);

        readonly PhysicsSimulator simulator = new PhysicsSimulator(Vector2.Zero);
        readonly StoneCurlProvider curl = new StoneCurlProvider();

        static Stone StartMatch()
        {

            Match match = new Match();
            for (int i = 0; i < 2; i++)
            {
                Team team = new Team(Color.Red);
                team.AddPlayer(new Player(team, "Player"));
                match.AddTeam(team);
            }
            match.NumberOfEnds = 1;
            match.NumberOfShotsPerTeam = 1;
            match.Start();
            return match.Teams[0].Stones[0];
        }

        public StonePhysicsTests()
        {
            TestGame.Run(game => TestGame.StartMatch(new TraditionalMatchManager(game), 1, 1));
            simulator.Iterations = 20;
            simulator.AllowedPenetration = 0.001f;
        }

        public void Dispose()
        {
            TestGame.EndMatch();
        }

        StonePhysics AddStone(Vector2 position, bool active)
        {
            StonePhysics physics = new StonePhysics(stone, simulator);
            physics.Position = position;
            physics.Active = active;
            return physics;
        }

        StonePhysics Throw(float linearForce, float rotationalForce)
        {
            StonePhysics thrown = AddStone(new Vector2(0, 10f), true);
            thrown.Current = true;
            thrown.Shoot(new ShotInfo { LinearForce = linearForce, RotationalForce = rotationalForce });
            return thrown;
        }

        /// <summary>
        /// Runs frames until every active stone is below the speed of 1 at which the game
        /// completes a shot; returns the seconds that took.
        /// </summary>
        float RunUntilRest(StonePhysics thrown, params StonePhysics[] others)
        {
            int frames = 0;
            while (frames < 2000 && (thrown.Velocity >= 1f || Array.Exists(others, s => s.Active && s.Velocity >= 1f)))
            {
                if (!thrown.HasCollided)
                {
                    Vector2 force;
                    curl.GetStoneCurl(thrown, 0, out force);
                    thrown.ApplyCurl(ref force);
                    thrown.ApplyCurl(ref force);
                }
                simulator.Update(16 * 0.001f);
                simulator.Update(16 * 0.001f);
                thrown.Update();
                foreach (StonePhysics other in others)
                {
                    if (other.Active)
                    {
                        other.Update();
                    }
                }
                frames++;
            }
            return frames * 0.016f;
        }

        [Fact]
        public void ThrownStoneTravelsUpTheSheetAndComesToRestInTheHouse()
        {
            // Half power: 130 * 0.5 + 270, as LocalShotInfoProvider gives it.
            StonePhysics thrown = Throw(335f, 0f);

            Assert.InRange(RunUntilRest(thrown), 3f, 10f);
            Assert.True(Vector2.Distance(thrown.Position, tee) < houseRadius, "rests at " + thrown.Position);
            Assert.Equal(0f, thrown.Position.X, 3);
        }

        [Fact]
        public void CurlForceBendsThePathAgainstTheSpin()
        {
            StonePhysics thrown = Throw(335f, -5f);

            RunUntilRest(thrown);

            Assert.InRange(thrown.Position.X, Conversions.MetersToUnits(0.5f), Conversions.MetersToUnits(2f));
            Assert.True(Vector2.Distance(thrown.Position, tee) < houseRadius, "rests at " + thrown.Position);
        }

        [Fact]
        public void MovingStoneHittingARestingOnePassesItsSpeedOn()
        {
            StonePhysics resting = AddStone(tee, true);
            StonePhysics thrown = Throw(390f, 0f);
            int collisions = 0;
            resting.CollisionHandler = e => collisions++;
            thrown.CollisionHandler = e => collisions++;

            RunUntilRest(thrown, resting);

            // Each stone hears of the one contact once; the head-on hit stops the thrower short
            // of the tee and drives the other stone out of the house.
            Assert.Equal(2, collisions);
            Assert.Same(thrown, resting.InitialCollision);
            Assert.True(thrown.Position.Y < tee.Y, "thrower rests at " + thrown.Position);
            Assert.True(resting.Position.Y > tee.Y + houseRadius, "hit stone rests at " + resting.Position);
        }

        [Fact]
        public void InactiveStoneIsPassedThrough()
        {
            // The thrower is asked about the contact first, before the parked stone can refuse it.
            StonePhysics thrown = Throw(335f, 0f);
            StonePhysics parked = AddStone(tee, false);

            RunUntilRest(thrown, parked);

            Assert.Equal(tee, parked.Position);
            Assert.False(thrown.HasCollided);
            Assert.True(thrown.Position.Y > tee.Y + StonePhysics.DIAMETER, "rests at " + thrown.Position);
        }
    }
}
