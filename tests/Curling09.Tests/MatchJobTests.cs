using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Curling09.AI;
using Curling09.Data;
using Curling09.Net;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace Curling09.Tests
{
    /// <summary>
    /// The match jobs as a player reaches them: from the main menu, through the match managers,
    /// the lobby and the match screens, back to the main menu.
    /// </summary>
    public class MatchJobTests : IDisposable
    {
        public void Dispose()
        {
            TestGame.EndMatch();
        }

        /// <summary>
        /// Start on the title signs the player in and opens the main menu on its first item,
        /// wherever another test left it.
        /// </summary>
        static MainScreen MainMenu(CurlingGame game)
        {
            MainMenuTests.OpenMainMenu(game);
            Assert.True(TestGame.RunFramesUntil(game, () => ScreenManager.Current.PrimaryPlayer != null, 300));
            return (MainScreen)TestGame.Top();
        }

        /// <summary>
        /// A computer team as the lobby adds one (LobbyScreen_Teams).
        /// </summary>
        static void AddComputerTeam(TraditionalMatchManager manager)
        {
            Team team = new Team(manager.NewTeamColor());
            Player player = new Player(team, manager.NextAIPlayerName());
            CurlingAgentBase agent = new TraditionalCurlingAgent(manager, new TestCurlingDecision());
            agent.Team = team;
            agent.PlayStyle = PlayStyle.Balanced;
            agent.SkillLevel = SkillLevel.Novice;
            player.Tag = new AIPlayerInfo(agent);
            team.AddPlayer(player);
            manager.AddTeam(team);
        }

        /// <summary>
        /// Two computer teams play a one-end, one-stone Traditional match to its end: the match
        /// completes with its score, the results screen shows the end, and A returns to the main
        /// menu.
        /// </summary>
        [Fact]
        public void ComputerTeamsPlayATraditionalMatchToItsResults()
        {
            TestGame.Run(game =>
            {
                MainMenu(game);
                TraditionalMatchManager manager = TestGame.ApplyMatch(new TraditionalMatchManager(game), 1, 1);
                manager.AllowExtraEnds = false;
                AddComputerTeam(manager);
                AddComputerTeam(manager);
                Result result = null;
                manager.MatchCompleted += args => result = args.Target;

                Assert.True(ScreenManager.Current.RequestStart(PlayerIndex.One));
                Assert.True(TestGame.RunFramesUntil(game, () => TestGame.Top() is ResultsScreen && TestGame.Top().State == ScreenState.Visible, 3000));
                Assert.Same(manager.Score, result);
                Assert.Equal(1, manager.NumberOfEndsCompleted);

                TestGame.Press(game, Keys.A);
                Assert.True(TestGame.RunFramesUntil(game, () => TestGame.Top() is MainScreen && ScreenManager.Current.MatchManager == null, 600));
            });
        }

        /// <summary>
        /// The free guard rule of a Traditional match, guards protected for four shots: a shot that
        /// takes out the opponent's guard, and the opponent's stone in the house before it, is
        /// undone. Both stones are back in play where they were, the thrown stone is out of play,
        /// and of the shot's match events only the violation is raised.
        /// </summary>
        [Fact]
        public void TheFreeGuardRuleUndoesAShotThatTakesOutAGuard()
        {
            TestGame.Run(game =>
            {
                TraditionalMatchManager manager = TestGame.StartMatch(new TraditionalMatchManager(game), 1, 3);
                manager.FreeGuardRuleCount = 4;
                List<MatchEventType> events = new List<MatchEventType>();
                manager.MatchEvent += (type, info) => events.Add(type);
                Vector2 house = manager.Button, guard = new Vector2(0, (manager.PlayArea.Y + manager.Button.Y) / 2);
                float pastTheHouse = manager.PlayArea.Y + manager.PlayArea.Height + 10;

                StonePhysics inHouse = Throw(manager, house, () => { });
                Throw(manager, house + new Vector2(8, 0), () => { });
                StonePhysics guarded = Throw(manager, guard, () => { });
                events.Clear();
                Throw(manager, house - new Vector2(8, 0), () =>
                {
                    inHouse.Position = new Vector2(-5, pastTheHouse);
                    guarded.Position = new Vector2(5, pastTheHouse);
                });

                Assert.Equal(new[] { MatchEventType.FreeGuardViolation }, events);
                Assert.True(inHouse.Active);
                Assert.Equal(house, inHouse.Position);
                Assert.True(guarded.Active);
                Assert.Equal(guard, guarded.Position);
                Assert.False(manager.PreviousStone.Active);
            });
        }

        /// <summary>
        /// Throws the current stone with no power, lays it at the spot and moves the stones it
        /// strikes, then updates the match manager until it finds the stones at rest.
        /// </summary>
        static StonePhysics Throw(MatchManagerBase manager, Vector2 spot, Action strike)
        {
            StonePhysics thrown = manager.CurrentStone;
            manager.Shoot(new ShotInfo());
            thrown.Position = spot;
            strike();
            GameTime frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 60.0));
            for (int i = 0; i < 10 && manager.CurrentStone == thrown; i++)
                manager.Update(frame);
            Assert.NotSame(thrown, manager.CurrentStone);
            return thrown;
        }

        /// <summary>
        /// A two-end, one-stone Skins match between two local teams, set up as the game-type menu
        /// sets one up: in the first end both stones are thrown with no power and stop short, so
        /// the end is blank and its skin carries over; in the second the first stone is drawn into
        /// the house and wins both skins, and the results screen shows.
        /// </summary>
        [Fact]
        public void ABlankSkinsEndCarriesItsSkinOver()
        {
            TestGame.Run(game =>
            {
                MainMenu(game);
                SkinsMatchManager manager = TestGame.ApplyMatch(new SkinsMatchManager(game), 2, 1);
                manager.AllowExtraEnds = true;
                TestGame.AddPlayerTeams(manager);
                List<End> ends = new List<End>();
                List<Team> shooters = new List<Team>();
                int completed = 0;
                manager.EndCompleted += args => ends.Add(args.Target);
                manager.ShotStarted += args => shooters.Add(args.Target.Stone.Team);
                manager.ShotCompleted += args => completed++;
                Assert.True(ScreenManager.Current.RequestStart(PlayerIndex.One));

                for (int shot = 0; shot < 4; shot++)
                {
                    Assert.True(TestGame.RunFramesUntil(game, () => shooters.Count > shot, 3000));
                    if (shot == 2)
                    {
                        // The power meter as = leaves it, set outright: how far held keys fill it
                        // depends on how many updates each frame runs.
                        object aim = typeof(MatchScreenBase).GetProperty("LocalShotInfoProvider", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(TestGame.Top());
                        typeof(LocalShotInfoProvider).GetField("power", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(aim, 0.45f);
                    }
                    TestGame.Press(game, Keys.A);
                    Assert.True(TestGame.RunFramesUntil(game, () => completed > shot, 3000));
                }
                Assert.True(TestGame.RunFramesUntil(game, () => TestGame.Top() is ResultsScreen && TestGame.Top().State == ScreenState.Visible, 3000));

                Assert.Equal(2, ends.Count);
                Assert.All(ends[0].Score.Values, score => Assert.Equal(0, score));
                Assert.Equal(2, ends[1].Score.GetScore(shooters[2]));
                Assert.Equal(2, manager.Score.GetScore(shooters[2]));
                Assert.Equal(0, manager.NumberOfExtraEnds);

                TestGame.Press(game, Keys.A);
                Assert.True(TestGame.RunFramesUntil(game, () => TestGame.Top() is MainScreen && ScreenManager.Current.MatchManager == null, 600));
            });
        }

        /// <summary>
        /// The intro plays in the menus; a match fades it out and asks for its songs, which the
        /// banner announces; back at the main menu the intro plays again and no match song is
        /// asked for.
        /// </summary>
        [Fact]
        public void TheIntroPlaysInTheMenusAndAMatchPlaysItsSongs()
        {
            TestGame.Run(game =>
            {
                MainMenu(game);
                AudioManager audio = ScreenManager.Current.AudioManager;
                Song intro = game.Content.Load<Song>("Sounds/Music/intro");
                Assert.Same(intro, MediaPlayer.Queue.ActiveSong);
                int songs = 0;
                EventHandler songChanged = (sender, args) => songs++;
                audio.SongChanged += songChanged;
                try
                {
                    TraditionalMatchManager manager = TestGame.ApplyMatch(new TraditionalMatchManager(game), 1, 1);
                    TestGame.AddPlayerTeams(manager);
                    Assert.True(ScreenManager.Current.RequestStart(PlayerIndex.One));
                    Assert.True(TestGame.RunFramesUntil(game, () => songs == 1 && MediaPlayer.Queue.ActiveSong == audio.CurrentSong.Song, 1200));
                    SongDiplayComponent banner = TestGame.Top().Components.OfType<SongDiplayComponent>().Single();
                    Assert.NotEqual(ScreenState.Hidden, typeof(SongDiplayComponent).GetField("componentState", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(banner));

                    // Pause, Quit Match, Yes.
                    TestGame.Press(game, Keys.Escape, Keys.A, Keys.A);
                    Assert.True(TestGame.RunFramesUntil(game, () => TestGame.Top() is MainScreen && MediaPlayer.Queue.ActiveSong == intro, 1200));
                    int played = songs;
                    TestGame.RunFramesUntil(game, () => songs > played || MediaPlayer.Queue.ActiveSong != intro, 300);
                    Assert.Equal(played, songs);
                    Assert.Same(intro, MediaPlayer.Queue.ActiveSong);
                    Assert.Equal(MediaState.Playing, MediaPlayer.State);
                }
                finally
                {
                    audio.SongChanged -= songChanged;
                }
            });
        }

        /// <summary>
        /// In the local lobby, Y opens the rules, Left takes an end off and B saves: the match
        /// manager and the player's last settings get the new count. Pause, Quit and Yes then leave
        /// the lobby for the main menu.
        /// </summary>
        [Fact]
        public void LobbyRulesReachTheMatchManagerAndQuitLeavesTheLobby()
        {
            TestGame.Run(game =>
            {
                MainMenu(game);
                TestGame.Press(game, Keys.A, Keys.A, Keys.Down, Keys.A);
                Assert.True(TestGame.RunFramesUntil(game, () => TestGame.Top() is LobbyScreen && TestGame.Top().State == ScreenState.Visible, 600));
                MatchManagerBase manager = ScreenManager.Current.MatchManager;
                int ends = manager.NumberOfEnds;

                TestGame.Press(game, Keys.Y, Keys.Left, Keys.B);
                Assert.Equal(ends - 1, manager.NumberOfEnds);
                Assert.Equal(ends - 1, ScreenManager.Current.PrimaryPlayer.LastMatchSettings.NumberOfEnds);

                TestGame.Press(game, Keys.Escape, Keys.A);
                Assert.IsType<ConfirmScreen>(TestGame.Top());
                TestGame.Press(game, Keys.A);
                Assert.True(TestGame.RunFramesUntil(game, () => TestGame.Top() is MainScreen && TestGame.Top().State == ScreenState.Visible, 600));
                Assert.Null(ScreenManager.Current.MatchManager);
            });
        }

        static void QuitLobby(CurlingGame game)
        {
            Assert.True(TestGame.RunFramesUntil(game, () => TestGame.Top() is LobbyScreen && TestGame.Top().State == ScreenState.Visible, 600));
            TestGame.Press(game, Keys.Escape, Keys.A, Keys.A);
            Assert.True(TestGame.RunFramesUntil(game, () => TestGame.Top() is MainScreen && TestGame.Top().State == ScreenState.Visible, 600));
        }

        /// <summary>
        /// The menus take A again after a lobby is quit: after the Local lobby, System Link opens
        /// its lobby, and after that one Quick Match opens the skill level choice.
        /// </summary>
        [Fact]
        public void TheMenusAnswerAfterALobbyIsQuit()
        {
            TestGame.Run(game =>
            {
                MainMenu(game);
                TestGame.Press(game, Keys.A, Keys.A, Keys.Down, Keys.A);
                QuitLobby(game);
                TestGame.Press(game, Keys.A, Keys.A, Keys.Down, Keys.Down, Keys.Down, Keys.A);
                QuitLobby(game);
                TestGame.Press(game, Keys.A, Keys.A, Keys.A);
                Assert.IsType<SkillLevelScreen>(TestGame.Top());
                TestGame.Press(game, Keys.B);
            });
        }

        /// <summary>
        /// When the tutorial ends the main menu is back and takes A again: Match Play, Traditional
        /// applies a Traditional match.
        /// </summary>
        [Fact]
        public void TheMainMenuAnswersAfterTheTutorial()
        {
            TestGame.Run(game =>
            {
                MainMenu(game);
                TestGame.Press(game, Keys.Down, Keys.A);
                Assert.True(TestGame.RunFramesUntil(game, () => TestGame.Top() is HowToCurlScreen, 600));
                TestGame.Press(game, Keys.B);
                Assert.True(TestGame.RunFramesUntil(game, () => TestGame.Top() is AlertScreen, 300));
                // What the tutorial's last step leads to (TutorialMatchScreen.matchManager_TutorialComplete).
                ScreenManager.Current.DisposeMatch(PlayerIndex.One);

                MainMenu(game);
                TestGame.Press(game, Keys.A, Keys.A);
                Assert.IsType<TraditionalMatchManager>(ScreenManager.Current.MatchManager);
            });
        }

        /// <summary>
        /// System Link over the loopback address: the game hosts a Traditional session from the menus;
        /// a second session finds it under the host's gamertag and joins it with a match manager of its
        /// own. The host's match manager gets the second team, and once the host starts from the lobby,
        /// the first stone, thrown by whichever side has it, is thrown on the other side too and comes
        /// to rest where the thrower's did.
        /// </summary>
        [Fact]
        public void ASecondSessionFindsJoinsAndPlaysTheGamesSystemLinkSession()
        {
            TestGame.Run(game =>
            {
                MainMenu(game);
                TestGame.Press(game, Keys.A, Keys.A, Keys.Down, Keys.Down, Keys.Down, Keys.A);
                Assert.True(TestGame.RunFramesUntil(game, () => TestGame.Top() is LobbyScreen && TestGame.Top().State == ScreenState.Visible, 600));
                MatchManagerBase host = ScreenManager.Current.MatchManager;

                // The search MainScreen's System Link item makes for a Traditional match.
                SignedInGamer[] gamers = { Gamer.SignedInGamers[PlayerIndex.One] };
                NetworkSessionProperties search = new NetworkSessionProperties();
                search[0] = CurlingGame.VERSION;
                search[1] = (int)MatchType.Traditional;
                AvailableNetworkSession found = Assert.Single(NetworkSession.EndFind(NetworkSession.BeginFind(NetworkSessionType.SystemLink, gamers, search, null, null)));
                Assert.Equal(gamers[0].Gamertag, found.HostGamertag);
                using (NetworkSession session = NetworkSession.EndJoin(NetworkSession.BeginJoin(found, null, null)))
                {
                    // The second game: its match manager, updated with the game, as ApplyNetworkSession
                    // sets it up; started as its screens start it and handed the host's shots as its
                    // match screen does.
                    TraditionalMatchManager client = new TraditionalMatchManager(game);
                    game.Components.Add(client);
                    try
                    {
                        client.InitializeNetworking(session);
                        client.MatchStartRequest += (s, e) => { client.StartMatch(); client.StartCurrentEnd(); };
                        Func<Func<bool>, bool> until = condition => TestGame.RunFramesUntil(game, () =>
                        {
                            session.Update();
                            client.UpdateNetworking();
                            if (client.ShotInfoReader.HasData)
                            {
                                client.ShotInfoReader.HasData = false;
                                client.Shoot(client.ShotInfoReader.Data);
                            }
                            return condition();
                        }, 1200);

                        Assert.True(until(() => host.Teams.Count == 2 && client.Teams.Count == 2));
                        NetworkPlayerInfo joined = Assert.IsType<NetworkPlayerInfo>(host.Teams[1].GetSkipInfo());
                        Assert.Equal(session.LocalGamers[0].Id, joined.NetworkGamer.Id);
                        // A packet a match manager's writer drops for a local gamer leaves nothing
                        // in front of the next one.
                        NetworkWriter writer = new NetworkWriter(session) { IgnoreLocal = true };
                        writer.Output.Write((byte)PacketType.Sync);
                        writer.Write(session.LocalGamers[0], SendDataOptions.ReliableInOrder);
                        Assert.Equal(0, writer.Output.Length);

                        TestGame.Press(game, Keys.A);
                        Assert.True(until(() => TestGame.Top() is TraditionalMatchScreen && TestGame.Top().State == ScreenState.Visible
                            && host.CurrentStone != null && client.CurrentStone != null));
                        bool hostThrows = host.CurrentPlayerInfo.Type == PlayerType.Local;
                        MatchManagerBase thrower = hostThrows ? host : client, other = hostThrows ? client : host;
                        Assert.Equal(PlayerType.Network, other.CurrentPlayerInfo.Type);
                        int shotsCompleted = 0;
                        host.ShotCompleted += e => shotsCompleted++;
                        client.ShotCompleted += e => shotsCompleted++;
                        if (hostThrows)
                            TestGame.Press(game, Keys.A);
                        else
                            client.Shoot(new ShotInfo { LinearForce = 270f, RotationalForce = -1f });

                        Assert.True(until(() => shotsCompleted == 2));
                        Assert.NotEqual(new Vector2(0, 10f), other.PreviousStone.Position);
                        Assert.Equal(thrower.PreviousStone.Stone.Sequence, other.PreviousStone.Stone.Sequence);
                        Assert.Equal(thrower.PreviousStone.Position, other.PreviousStone.Position);

                        // The second game leaves the session mid-match: its match completes once.
                        int completions = 0;
                        client.MatchCompleted += e => completions++;
                        session.LocalGamers[0].Machine.RemoveFromSession();
                        Assert.True(until(() => completions > 0));
                        Assert.Equal(1, completions);
                    }
                    finally
                    {
                        game.Components.Remove(client);
                        client.Dispose();
                    }
                }
            });
        }
    }
}
