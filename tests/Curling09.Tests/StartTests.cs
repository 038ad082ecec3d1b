using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Curling09.Tests
{
    public class StartTests
    {
        /// <summary>
        /// The intro gives way to the main screen's "press start"; Start (Enter) signs the
        /// player's profile in through the sign-in screen and opens the main menu for that pad.
        /// </summary>
        [Fact]
        public void StartSignsInAndOpensTheMainMenu()
        {
            TestGame.Run(game =>
            {
                Assert.True(TestGame.RunFramesUntil(game, () => TestGame.Top() is MainScreen && (TestGame.Top().State == ScreenState.Showing || TestGame.Top().State == ScreenState.Visible), 3000));
                TestGame.Press(game, Keys.Enter);
                Assert.True(TestGame.RunFramesUntil(game, () => TestGame.Top() is MainScreen && TestGame.Top().ControllingPlayer == PlayerIndex.One
                    && ScreenManager.Current.PrimaryPlayer.Gamer != null, 300));
            });
        }
    }
}
