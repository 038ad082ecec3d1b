using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Curling09.Data;
using Microsoft.Xna.Framework.Input;
using Xunit;

// The tests share one game and its static ScreenManager.Current, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Curling09.Tests
{
    /// <summary>
    /// The one CurlingGame of the test run, started as Program.Main starts it. MonoGame runs one
    /// game at a time and draws only on the thread that made it, so every test that needs the
    /// game, its graphics device, its content or ScreenManager.Current runs its code on the
    /// game's own thread through Run.
    /// </summary>
    static class TestGame
    {
        static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        static readonly CurlingGame game = Start();

        static CurlingGame Start()
        {
            // The tests' System Link sessions go to a free loopback port of their own, so that they meet
            // no other run's.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            Environment.SetEnvironmentVariable("XNA_SYSTEM_LINK_ADDRESS", free.LocalEndpoint.ToString());
            free.Stop();
            // Their saves go to a folder of their own, so that no run reads another's.
            Environment.SetEnvironmentVariable("XNA_STORAGE_ROOT", Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));

            CurlingGame started = null;
            Exception error = null;
            ManualResetEventSlim ready = new ManualResetEventSlim();
            Thread thread = new Thread(() =>
            {
                try
                {
                    started = new CurlingGame();
                    started.RunOneFrame();
                    // Past the intro to the main screen, where a player starts every job.
                    if (!RunFramesUntil(started, () => Top() is MainScreen && Top().State == ScreenState.Showing, 3000))
                        throw new TimeoutException("The main screen did not show");
                }
                catch (Exception e)
                {
                    error = e;
                }
                ready.Set();
                foreach (Action action in work.GetConsumingEnumerable())
                    action();
            });
            thread.IsBackground = true;
            thread.Start();
            ready.Wait();
            if (error != null)
                throw error;
            return started;
        }

        /// <summary>
        /// Runs the code on the game's thread and hands back its result or its exception.
        /// </summary>
        public static T Run<T>(Func<CurlingGame, T> code)
        {
            T result = default(T);
            ExceptionDispatchInfo error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try
                    {
                        result = code(game);
                    }
                    catch (Exception e)
                    {
                        error = ExceptionDispatchInfo.Capture(e);
                    }
                    done.Set();
                });
                done.Wait();
            }
            if (error != null)
                error.Throw();
            return result;
        }

        public static void Run(Action<CurlingGame> code)
        {
            Run(g => { code(g); return 0; });
        }

        public static GameScreen Top()
        {
            GameScreen[] screens = ScreenManager.Current.Screens;
            return screens.Length > 0 ? screens[screens.Length - 1] : null;
        }

        /// <summary>
        /// Starts a local match of two one-player teams as the game does (each player a local one),
        /// and its first end.
        /// </summary>
        public static T StartMatch<T>(T matchManager, int ends, int shotsPerTeam) where T : MatchManagerBase
        {
            ApplyMatch(matchManager, ends, shotsPerTeam);
            AddPlayerTeams(matchManager);
            matchManager.StartMatch();
            matchManager.StartCurrentEnd();
            return matchManager;
        }

        /// <summary>
        /// Sets up a match of that many ends and stones per team, as the menus do, and hands it to
        /// the ScreenManager; its teams are still to join.
        /// </summary>
        public static T ApplyMatch<T>(T matchManager, int ends, int shotsPerTeam) where T : MatchManagerBase
        {
            matchManager.Initialize();
            matchManager.NumberOfEnds = ends;
            matchManager.NumberOfShotsPerTeam = shotsPerTeam;
            ScreenManager.Current.ApplyMatchManager(matchManager);
            return matchManager;
        }

        /// <summary>
        /// Adds two one-player teams of the local player on the first pad, as Practice and the
        /// tutorial do.
        /// </summary>
        public static void AddPlayerTeams(MatchManagerBase matchManager)
        {
            for (int i = 0; i < 2; i++)
            {
                Team team = new Team(matchManager.NewTeamColor());
                Player player = new Player(team, "Player");
                player.Tag = new LocalPlayerInfo(PlayerIndex.One);
                team.AddPlayer(player);
                matchManager.AddTeam(team);
            }
        }

        /// <summary>
        /// Ends the match a test left behind, as leaving a match does: back to the main screen.
        /// </summary>
        public static void EndMatch()
        {
            Run(g =>
            {
                if (ScreenManager.Current.MatchManager != null)
                    ScreenManager.Current.DisposeMatch(null);
            });
        }

        /// <summary>
        /// Runs game frames (on the game's thread) until the condition holds, at most the given
        /// number; true when it held.
        /// </summary>
        public static bool RunFramesUntil(CurlingGame g, Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition())
                    return true;
                g.RunOneFrame();
            }
            return condition();
        }

        /// <summary>
        /// Holds each key down for a few frames and lets it go, as a player presses it: the keys
        /// MonoGame reports are the list its platform fills from the window's key events.
        /// </summary>
        public static void Press(CurlingGame g, params Keys[] keys)
        {
            List<Keys> down = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            foreach (Keys key in keys)
            {
                down.Add(key);
                for (int i = 0; i < 3; i++)
                    g.RunOneFrame();
                down.Remove(key);
                for (int i = 0; i < 3; i++)
                    g.RunOneFrame();
            }
        }
    }
}
