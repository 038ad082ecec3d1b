using System;
using System.Collections.Generic;
using System.Linq;
using Curling09.AI;
using Curling09.Data;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Curling09.Tests
{
    /// <summary>
    /// The jobs only the full game offers, reached as a player reaches them: the game is bought
    /// for the test alone, and the player takes them from the main menu.
    /// </summary>
    public class FullGameJobTests : IDisposable
    {
        public void Dispose()
        {
            TestGame.EndMatch();
        }

        /// <summary>
        /// Buys the game at the main menu and runs the play in the full game: the purchase is
        /// thanked for and A closes the thanks. Afterwards it goes back to the trial, so the test
        /// leaves nothing bought behind.
        /// </summary>
        internal static void Bought(CurlingGame game, Action play)
        {
            try
            {
                Guide.SimulateTrialMode = false;
                Assert.True(TestGame.RunFramesUntil(game, () => TestGame.Top() is AlertScreen, 10));
                TestGame.Press(game, Keys.A);
                Assert.True(TestGame.RunFramesUntil(game, ProfileJobTests.AtTheMainMenu, 60));
                play();
            }
            finally
            {
                Guide.SimulateTrialMode = true;
                ScreenManager.Current.AwardManager.Enabled = false;
            }
        }

        /// <summary>
        /// Backs out to "press start", presses Start and runs the play in the game bought for this
        /// test, from the main menu on its first item.
        /// </summary>
        static void InTheFullGame(Action<CurlingGame> play)
        {
            TestGame.Run(game =>
            {
                MainMenuTests.OpenMainMenu(game);
                Bought(game, () => play(game));
            });
        }

        /// <summary>
        /// Match Play, Practice starts the practice; it returns once the first stone waits to be
        /// thrown.
        /// </summary>
        static PracticeMatchManager StartPractice(CurlingGame game)
        {
            TestGame.Press(game, Keys.A, Keys.Down, Keys.Down, Keys.Down, Keys.A);
            PracticeMatchManager manager = Assert.IsType<PracticeMatchManager>(ScreenManager.Current.MatchManager);
            Assert.True(TestGame.RunFramesUntil(game, () => TestGame.Top() is PracticeMatchScreen && TestGame.Top().State == ScreenState.Visible
                && manager.CurrentStone != null, 1000));
            return manager;
        }

        /// <summary>
        /// The stones at rest on the sheet, not counting the one to throw.
        /// </summary>
        static Vector2[] Placed(MatchManagerBase manager)
        {
            return manager.Physics.Where(s => s.Active && !s.Current).Select(s => s.Position).OrderBy(p => p.X).ToArray();
        }

        /// <summary>
        /// In Practice, Y then A opens edit mode with the cursor on the button: A places a stone
        /// there, A again is refused as the spot is taken, and A beside it places a second. B
        /// leaves edit mode and a full-power throw down the centre line knocks the stones about;
        /// Back (Delete) then puts them back where they were before the throw.
        /// </summary>
        [Fact]
        public void PracticeEditPlacesStonesAndBackUndoesAShot()
        {
            InTheFullGame(game =>
            {
                PracticeMatchManager manager = StartPractice(game);
                // Options (Y), edit mode (A), place (A).
                TestGame.Press(game, Keys.Y, Keys.A, Keys.A);
                Assert.Single(Placed(manager));
                TestGame.Press(game, Keys.A);
                Assert.Single(Placed(manager));
                TestGame.Press(game, Keys.Right, Keys.Right, Keys.Right, Keys.A);
                Vector2[] before = Placed(manager);
                Assert.Equal(2, before.Length);

                // Leave edit mode (B), raise the power to full (=) and throw (A).
                TestGame.Press(game, Keys.B);
                for (int i = 0; i < 25; i++)
                    TestGame.Press(game, Keys.OemPlus);
                TestGame.Press(game, Keys.A);
                Assert.True(TestGame.RunFramesUntil(game, () => manager.PreviousStone != null && !manager.ShotInprogress && manager.CurrentStone != null, 3000));
                Assert.NotEqual(before, Placed(manager));
                TestGame.Press(game, Keys.Delete);
                Assert.Equal(before, Placed(manager));
            });
        }

        /// <summary>
        /// In Practice, Y then X opens the shot presets; Down and A choose the second: the sheet
        /// then holds the stones the preset describes, in their colours, and the stone to throw
        /// takes the preset's shooter colour.
        /// </summary>
        [Fact]
        public void PracticePresetSetsItsStones()
        {
            InTheFullGame(game =>
            {
                PracticeMatchManager manager = StartPractice(game);
                TestGame.Press(game, Keys.Y, Keys.X, Keys.Down);
                ShotPreset preset = Assert.IsType<ShotPresetScreen>(TestGame.Top()).SelectedShotPreset;
                TestGame.Press(game, Keys.A);
                Assert.Equal(preset.Stones.Select(s => s.Color.ToString() + s.Position).OrderBy(s => s),
                    manager.Physics.Where(s => s.Active && !s.Current).Select(s => s.Color.ToString() + s.Position).OrderBy(s => s));
                Assert.Equal(preset.ShooterColor, manager.CurrentStone.Color);
            });
        }

        /// <summary>
        /// Match Play, Targets, Quick Match and the offered skill level start five one-stone ends
        /// against the computer's target agent, scored Closest. The player throws on each turn:
        /// each end gives 1 to the team whose stone rests nearest the end's target, the match's
        /// score adds them up, and the results screen follows. A then returns to the main menu.
        /// </summary>
        [Fact]
        public void TargetsQuickMatchIsPlayedToItsResults()
        {
            InTheFullGame(game =>
            {
                TestGame.Press(game, Keys.A, Keys.Down, Keys.Down, Keys.A, Keys.A, Keys.A);
                TargetMatchManager manager = Assert.IsType<TargetMatchManager>(ScreenManager.Current.MatchManager);
                Assert.Equal(5, manager.NumberOfEnds);
                Assert.Equal(TargetMatchScoring.Closest, manager.Scoring);
                Assert.IsType<TargetCurlingAgent>(((AIPlayerInfo)manager.Teams[1].Players[0].Tag).Agent);
                List<Team> nearest = new List<Team>();
                manager.EndCompleted += e =>
                {
                    nearest.Add(manager.Physics.OrderBy(s => Vector2.Distance(s.Position, manager.CurrentTarget.Position)).First().Stone.Team);
                    Assert.Equal(1, e.Target.Score.GetScore(nearest.Last()));
                };

                Assert.True(TestGame.RunFramesUntil(game, () =>
                {
                    if (TestGame.Top() is TargetsMatchScreen && manager.CurrentStone != null && !manager.ShotInprogress
                        && manager.CurrentPlayerInfo.Type == PlayerType.Local)
                        TestGame.Press(game, Keys.A);
                    return TestGame.Top() is ResultsScreen && TestGame.Top().State == ScreenState.Visible;
                }, 20000));
                Assert.Equal(5, manager.NumberOfEndsCompleted);
                foreach (Team team in manager.Teams)
                    Assert.Equal(nearest.Count(t => t == team), manager.Score.GetScore(team));
            });
            // Continued in the trial again, so nothing is saved.
            TestGame.Run(game =>
            {
                TestGame.Press(game, Keys.A);
                Assert.True(TestGame.RunFramesUntil(game, () => TestGame.Top() is MainScreen && ScreenManager.Current.MatchManager == null, 600));
            });
        }
    }
}
