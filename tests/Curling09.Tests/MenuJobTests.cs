using System;
using System.Linq;
using System.Reflection;
using Curling09.AI;
using Curling09.Data;
using dadooGames.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Curling09.Tests
{
    /// <summary>
    /// The menu jobs as a player reaches them from the main menu: Quick Match, the pause menu's
    /// screens, Options and the trial's limits.
    /// </summary>
    public class MenuJobTests : IDisposable
    {
        /// <summary>
        /// Ends any match and leaves the main menu open on its first item, as the other tests find it.
        /// </summary>
        public void Dispose()
        {
            TestGame.EndMatch();
            TestGame.Run(MainMenuTests.OpenMainMenu);
        }

        /// <summary>
        /// A private field of a screen, for what it shows but does not hand out.
        /// </summary>
        static T Shown<T>(object screen, Type declaring, string field)
        {
            return (T)declaring.GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen);
        }

        /// <summary>
        /// Match Play, Traditional, Quick Match and the skill level below the one offered: the
        /// match starts against the computer. Hands back the level chosen.
        /// </summary>
        static SkillLevel StartQuickMatch(CurlingGame game)
        {
            MainMenuTests.OpenMainMenu(game);
            TestGame.Press(game, Keys.A, Keys.A, Keys.A, Keys.Down);
            SkillLevel chosen = ((SkillLevelScreen)TestGame.Top()).SkillLevel;
            TestGame.Press(game, Keys.A);
            Assert.True(TestGame.RunFramesUntil(game, () => TestGame.Top() is TraditionalMatchScreen
                && ScreenManager.Current.MatchManager.Status == MatchStatus.InProgress, 600));
            return chosen;
        }

        /// <summary>
        /// Quick Match starts a Traditional match of 4 ends between the player's team and a
        /// computer team at the skill level chosen.
        /// </summary>
        [Fact]
        public void QuickMatchStartsAgainstTheComputerAtTheChosenSkill()
        {
            TestGame.Run(game =>
            {
                SkillLevel chosen = StartQuickMatch(game);
                MatchManagerBase manager = ScreenManager.Current.MatchManager;
                Assert.IsType<TraditionalMatchManager>(manager);
                Assert.Equal(4, manager.NumberOfEnds);
                Assert.Equal(2, manager.Teams.Count);
                LocalPlayerInfo player = manager.Teams.Select(t => t.Players[0].Tag).OfType<LocalPlayerInfo>().Single();
                Assert.Equal(PlayerIndex.One, player.PlayerIndex);
                AIPlayerInfo computer = manager.Teams.Select(t => t.Players[0].Tag).OfType<AIPlayerInfo>().Single();
                Assert.Equal(chosen, computer.Agent.SkillLevel);
            });
        }

        /// <summary>
        /// Pause in a match: its Options, Controls and How to Curl each open over the paused match
        /// and B closes them back to the pause menu; How to Curl steps through its slides. B then
        /// resumes the match.
        /// </summary>
        [Fact]
        public void ThePauseMenusScreensOpenOverTheMatchAndCloseBackToIt()
        {
            TestGame.Run(game =>
            {
                StartQuickMatch(game);
                MatchManagerBase manager = ScreenManager.Current.MatchManager;
                TestGame.Press(game, Keys.Escape);
                GameScreen pause = TestGame.Top();
                Assert.IsType<PauseScreen>(pause);
                Assert.True(manager.IsPaused);

                // Quit, Options, Controls, Tutorial: an offline profile has no Tell a friend.
                foreach (Type screen in new[] { typeof(OptionsScreen), typeof(ControlsScreen) })
                {
                    TestGame.Press(game, Keys.Down, Keys.A);
                    Assert.IsType(screen, TestGame.Top());
                    TestGame.Press(game, Keys.B);
                    Assert.Same(pause, TestGame.Top());
                }
                TestGame.Press(game, Keys.Down, Keys.A);
                HowToCurlScreen slides = Assert.IsType<HowToCurlScreen>(TestGame.Top());
                TestGame.Press(game, Keys.Right, Keys.Right, Keys.Left);
                Assert.Equal(1, Shown<SlideshowDialog>(slides, typeof(SlideshowScreen), "dialog").CurrentIndex);
                TestGame.Press(game, Keys.B);
                Assert.Same(pause, TestGame.Top());
                Assert.True(manager.IsPaused);

                TestGame.Press(game, Keys.B);
                Assert.IsType<TraditionalMatchScreen>(TestGame.Top());
                Assert.False(manager.IsPaused);
            });
        }

        /// <summary>
        /// In Options from the main menu, Right on the music volume reaches the AudioManager and
        /// the player's options; Up goes round to the last row, visual assistance, and Right
        /// switches it in the player's options.
        /// </summary>
        [Fact]
        public void OptionsReachTheAudioManagerAndThePlayersOptions()
        {
            TestGame.Run(game =>
            {
                MainMenuTests.OpenMainMenu(game);
                TestGame.Press(game, Keys.Down, Keys.Down, Keys.A);
                Assert.IsType<OptionsScreen>(TestGame.Top());
                Options options = ScreenManager.Current.PrimaryPlayer.Options;
                AudioManager audio = ScreenManager.Current.AudioManager;
                float volume = audio.MusicVolume;
                bool assisted = ScreenManager.Current.VisualAssistance;

                TestGame.Press(game, Keys.Right, Keys.Up, Keys.Right);
                Assert.Equal(volume + 0.1f, audio.MusicVolume, 3);
                Assert.Equal(options.MusicVolume, audio.MusicVolume);
                Assert.Equal(!assisted, options.VisualAssistance);

                // Both back as they were, and B closes Options.
                TestGame.Press(game, Keys.Right, Keys.Down, Keys.Left, Keys.B);
                Assert.True(TestGame.RunFramesUntil(game, () => TestGame.Top() is MainScreen, 60));
            });
        }

        /// <summary>
        /// In the trial, X answers that the offline profile can't buy the game, and the trial
        /// stays: Skins, Targets and Practice then start nothing, each described as unavailable in
        /// the trial.
        /// </summary>
        [Fact]
        public void TheTrialLocksSkinsTargetsAndPracticeAndXCannotBuy()
        {
            TestGame.Run(game =>
            {
                MainMenuTests.OpenMainMenu(game);
                TestGame.Press(game, Keys.X);
                AlertScreen alert = Assert.IsType<AlertScreen>(TestGame.Top());
                Assert.Equal(Resources.CannotPurchaseError, Shown<AlertDialog>(alert, typeof(AlertScreen), "dialog").Text);
                TestGame.Press(game, Keys.A);
                Assert.True(TestGame.RunFramesUntil(game, () => TestGame.Top() is MainScreen, 60));
                Assert.True(Guide.IsTrialMode);

                MainScreen main = (MainScreen)TestGame.Top();
                TestGame.Press(game, Keys.A);
                for (int item = 0; item < 3; item++)
                {
                    TestGame.Press(game, Keys.Down, Keys.A);
                    Assert.Same(main, TestGame.Top());
                    Assert.Null(ScreenManager.Current.MatchManager);
                    Assert.EndsWith(Resources.Menu_UnavailableInTrial, Shown<MultilineLabel>(main, typeof(MainScreen), "description").Text);
                }
            });
        }
    }
}
