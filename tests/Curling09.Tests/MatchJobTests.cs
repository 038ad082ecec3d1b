using System;
using Curling09.AI;
using Curling09.Data;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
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

        static void PressAll(CurlingGame game, params Keys[] keys)
        {
            foreach (Keys key in keys)
                TestGame.Press(game, key);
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
                TraditionalMatchManager manager = new TraditionalMatchManager(game);
                manager.Initialize();
                manager.NumberOfEnds = 1;
                manager.NumberOfShotsPerTeam = 1;
                manager.AllowExtraEnds = false;
                ScreenManager.Current.ApplyMatchManager(manager);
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
                PressAll(game, Keys.A, Keys.A, Keys.Down, Keys.A);
                Assert.True(TestGame.RunFramesUntil(game, () => TestGame.Top() is LobbyScreen && TestGame.Top().State == ScreenState.Visible, 600));
                MatchManagerBase manager = ScreenManager.Current.MatchManager;
                int ends = manager.NumberOfEnds;

                PressAll(game, Keys.Y, Keys.Left, Keys.B);
                Assert.Equal(ends - 1, manager.NumberOfEnds);
                Assert.Equal(ends - 1, ScreenManager.Current.PrimaryPlayer.LastMatchSettings.NumberOfEnds);

                PressAll(game, Keys.Escape, Keys.A);
                Assert.IsType<ConfirmScreen>(TestGame.Top());
                TestGame.Press(game, Keys.A);
                Assert.True(TestGame.RunFramesUntil(game, () => TestGame.Top() is MainScreen && TestGame.Top().State == ScreenState.Visible, 600));
                Assert.Null(ScreenManager.Current.MatchManager);
            });
        }

        static void QuitLobby(CurlingGame game)
        {
            Assert.True(TestGame.RunFramesUntil(game, () => TestGame.Top() is LobbyScreen && TestGame.Top().State == ScreenState.Visible, 600));
            PressAll(game, Keys.Escape, Keys.A, Keys.A);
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
                PressAll(game, Keys.A, Keys.A, Keys.Down, Keys.A);
                QuitLobby(game);
                PressAll(game, Keys.A, Keys.A, Keys.Down, Keys.Down, Keys.Down, Keys.A);
                QuitLobby(game);
                PressAll(game, Keys.A, Keys.A, Keys.A);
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
                PressAll(game, Keys.Down, Keys.A);
                Assert.True(TestGame.RunFramesUntil(game, () => TestGame.Top() is HowToCurlScreen, 600));
                TestGame.Press(game, Keys.B);
                Assert.True(TestGame.RunFramesUntil(game, () => TestGame.Top() is AlertScreen, 300));
                // What the tutorial's last step leads to (TutorialMatchScreen.matchManager_TutorialComplete).
                ScreenManager.Current.DisposeMatch(PlayerIndex.One);

                MainMenu(game);
                PressAll(game, Keys.A, Keys.A);
                Assert.IsType<TraditionalMatchManager>(ScreenManager.Current.MatchManager);
            });
        }
    }
}
