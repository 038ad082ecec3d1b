using System;
using Curling09.Data;
using Microsoft.Xna.Framework;

namespace Curling09.Tools
{
    /// <summary>
    /// Makes the computer player's shot table, Content/AI/lookuptable.xnb, from the game's own
    /// physics: each shot of TableShotInfoProvider is thrown as the first stone of a Traditional
    /// match, on an empty sheet, and its path over the play area is recorded until it comes to rest.
    /// Run from the repository's root; it needs a display, as the game does.
    /// </summary>
    static class Program
    {
        const string OUTPUT = "002_Curling09/Content/AI/lookuptable.xnb";

        /// <summary>
        /// Buckets of about two units, a point where a path enters each: under a stone's radius and
        /// near the spacing of the sweep's paths at the house, so a query there finds a path that
        /// passes close by; about 50 points a shot keep the table under 4 MB.
        /// </summary>
        const float BUCKET_SIZE = 2f;

        static void Main()
        {
            using (CurlingGame game = new CurlingGame())
            {
                // One frame makes the graphics device, which the match managers load their content with.
                game.RunOneFrame();

                // A fixed-step frame at normal speed, as the game hands it to the match manager.
                GameTime frame = new GameTime(TimeSpan.Zero, game.TargetElapsedTime);
                TableShotInfoProvider shots = new TableShotInfoProvider(game);
                RecordedShotInfoTable table = null;

                while (true)
                {
                    ShotInfo shot;
                    try
                    {
                        shot = shots.GetInputAndReset();
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        // Past the sweep's last shot.
                        break;
                    }

                    TraditionalMatchManager manager = StartMatch(game);
                    if (table == null)
                    {
                        table = new RecordedShotInfoTable(manager.PlayArea, BUCKET_SIZE);
                    }
                    Throw(table, manager, shot, frame);
                }

                table.Write(OUTPUT);
            }
        }

        /// <summary>
        /// A match of two one-stone teams of a local player, started as the game starts a local match.
        /// </summary>
        static TraditionalMatchManager StartMatch(Game game)
        {
            TraditionalMatchManager manager = new TraditionalMatchManager(game);
            manager.Initialize();
            manager.NumberOfEnds = 1;
            manager.NumberOfShotsPerTeam = 1;
            ScreenManager.Current.ApplyMatchManager(manager);
            for (int i = 0; i < 2; i++)
            {
                Team team = new Team(CurlingGame.TEAM_COLORS[i]);
                Player player = new Player(team, "Player");
                player.Tag = new LocalPlayerInfo(PlayerIndex.One);
                team.AddPlayer(player);
                manager.AddTeam(team);
            }
            manager.StartMatch();
            manager.StartCurrentEnd();
            return manager;
        }

        /// <summary>
        /// Shoots the current stone and runs the match frame by frame until the shot is complete, so
        /// the path's last point is in the bucket where the stone rests.
        /// The stone moves several units a frame, so its move is followed in steps of a tenth of a
        /// unit, its speed taken evenly between the frames, and a point is recorded wherever it
        /// enters a bucket of the table.
        /// </summary>
        static void Throw(RecordedShotInfoTable table, MatchManagerBase manager, ShotInfo shot, GameTime frame)
        {
            StonePhysics stone = manager.CurrentStone;
            Vector2 from;
            manager.ConvertToShotTablePosition(stone.Position, out from);
            manager.Shoot(shot);
            float fromSpeed = stone.Velocity;
            Point last = new Point(-1, -1);

            table.BeginRecording(shot);
            // The shot completes as a frame begins, with the stone where it came to rest; that
            // frame may then take it out of play, so it is not followed.
            manager.Update(frame);
            while (manager.ShotInprogress)
            {
                Vector2 to;
                manager.ConvertToShotTablePosition(stone.Position, out to);
                float toSpeed = stone.Velocity;
                int steps = Math.Max(1, (int)Math.Ceiling(Vector2.Distance(from, to) / 0.1f));
                for (int i = 1; i <= steps; i++)
                {
                    float amount = (float)i / steps;
                    Vector2 point = Vector2.Lerp(from, to, amount);
                    Point bucket;
                    if (table.TryGetBucket(point, out bucket) && bucket != last)
                    {
                        table.AddRecord(point.X, point.Y, MathHelper.Lerp(fromSpeed, toSpeed, amount));
                        last = bucket;
                    }
                }
                from = to;
                fromSpeed = toSpeed;
                manager.Update(frame);
            }
            table.EndRecording();
        }
    }
}
