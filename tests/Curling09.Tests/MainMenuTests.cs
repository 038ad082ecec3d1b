using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Curling09.Tests
{
    public class MainMenuTests
    {
        /// <summary>
        /// Backs out to "press start" and presses Start, so the main menu opens on its first item.
        /// </summary>
        internal static void OpenMainMenu(CurlingGame game)
        {
            Assert.True(TestGame.RunFramesUntil(game, () => TestGame.Top() is MainScreen && TestGame.Top().State == ScreenState.Visible, 300));
            for (int i = 0; i < 4 && TestGame.Top().ControllingPlayer != null; i++)
                TestGame.Press(game, Keys.B);
            TestGame.Press(game, Keys.Enter);
            Assert.True(TestGame.RunFramesUntil(game, () => TestGame.Top() is MainScreen && TestGame.Top().ControllingPlayer != null, 300));
        }

        /// <summary>
        /// Exit asks first: the confirmation draws over the menu, and No (B) keeps the game at
        /// the main menu.
        /// </summary>
        [Fact]
        public void ExitAsksToConfirmAndNoStaysAtTheMenu()
        {
            TestGame.Run(game =>
            {
                OpenMainMenu(game);
                TestGame.Press(game, Keys.Up);
                TestGame.Press(game, Keys.A);
                Assert.IsType<ConfirmScreen>(TestGame.Top());
                TestGame.Press(game, Keys.B);
                Assert.True(TestGame.RunFramesUntil(game, () => TestGame.Top() is MainScreen, 60));
            });
        }

        /// <summary>
        /// The stats are the full game's: Y opens them once the game is bought, and their awards,
        /// medals and general tabs draw.
        /// </summary>
        [Fact]
        public void TheFullGameOpensTheStatsOnY()
        {
            TestGame.Run(game =>
            {
                OpenMainMenu(game);
                TestGame.Press(game, Keys.Y);
                Assert.IsType<MainScreen>(TestGame.Top());
                Guide.SimulateTrialMode = false;
                try
                {
                    // The purchase is thanked for, and the menu offers the stats.
                    Assert.True(TestGame.RunFramesUntil(game, () => TestGame.Top() is AlertScreen, 10));
                    TestGame.Press(game, Keys.A);
                    Assert.True(TestGame.RunFramesUntil(game, () => TestGame.Top() is MainScreen, 60));
                    TestGame.Press(game, Keys.Y);
                    Assert.IsType<StatsScreen>(TestGame.Top());
                    foreach (Keys tab in new[] { Keys.X, Keys.Y, Keys.A })
                        TestGame.Press(game, tab);
                    TestGame.Press(game, Keys.B);
                    Assert.True(TestGame.RunFramesUntil(game, () => TestGame.Top() is MainScreen, 60));
                }
                finally
                {
                    Guide.SimulateTrialMode = true;
                    ScreenManager.Current.AwardManager.Enabled = false;
                    TestGame.Press(game, Keys.B);
                }
            });
        }
    }
}
