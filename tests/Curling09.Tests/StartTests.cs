using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Curling09.Tests
{
    public class StartTests : IDisposable
    {
        /// <summary>
        /// Each test leaves the profile signed in at the main menu, with no match.
        /// </summary>
        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XNA_PROFILE_NAME", null);
            TestGame.EndMatch();
            TestGame.Run(SignIn);
        }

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
                Assert.True(TestGame.RunFramesUntil(game, () => SignedInAtTheMainMenu(), 300));
            });
        }

        static bool SignedInAtTheMainMenu()
        {
            return TestGame.Top() is MainScreen && TestGame.Top().ControllingPlayer == PlayerIndex.One
                && ScreenManager.Current.PrimaryPlayer != null && ScreenManager.Current.PrimaryPlayer.Gamer != null;
        }

        /// <summary>
        /// Signs in at "press start" if nobody is, and waits for the main menu.
        /// </summary>
        static void SignIn(CurlingGame game)
        {
            Assert.True(TestGame.RunFramesUntil(game, () => TestGame.Top() is MainScreen && TestGame.Top().State == ScreenState.Visible, 600));
            if (!SignedInAtTheMainMenu())
            {
                for (int i = 0; i < 4 && TestGame.Top().ControllingPlayer != null; i++)
                    TestGame.Press(game, Keys.B);
                TestGame.Press(game, Keys.Enter);
            }
            Assert.True(TestGame.RunFramesUntil(game, () => SignedInAtTheMainMenu(), 600));
        }

        static bool AtPressStart()
        {
            return TestGame.Top() is MainScreen && TestGame.Top().State == ScreenState.Visible
                && TestGame.Top().ControllingPlayer == null && ScreenManager.Current.PrimaryPlayer == null;
        }

        /// <summary>
        /// The profile signs out in the middle of a match: the match is dropped and the game is
        /// back at "press start" with no primary player. Start signs in again and the main menu
        /// answers.
        /// </summary>
        [Fact]
        public void SigningOutInAMatchReturnsToPressStart()
        {
            TestGame.Run(game =>
            {
                SignIn(game);
                TestGame.StartMatch(new TraditionalMatchManager(game), 1, 1);
                Guide.SimulateSignOut(PlayerIndex.One);
                Assert.True(TestGame.RunFramesUntil(game, AtPressStart, 600));
                Assert.Null(ScreenManager.Current.MatchManager);

                TestGame.Press(game, Keys.Enter);
                Assert.True(TestGame.RunFramesUntil(game, () => SignedInAtTheMainMenu(), 600));
                TestGame.Press(game, Keys.A);
                TestGame.Press(game, Keys.A);
                Assert.IsType<TraditionalMatchManager>(ScreenManager.Current.MatchManager);
            });
        }

        /// <summary>
        /// With sign-in declined (XNA_PROFILE_NAME=none) Start warns; B asks to sign in again and
        /// warns again; A goes on as the default player, whose main menu opens with System Link
        /// refused.
        /// </summary>
        [Fact]
        public void DecliningSignInPlaysAsTheDefaultPlayer()
        {
            TestGame.Run(game =>
            {
                SignIn(game);
                Environment.SetEnvironmentVariable("XNA_PROFILE_NAME", "none");
                Guide.SimulateSignOut(PlayerIndex.One);
                Assert.True(TestGame.RunFramesUntil(game, AtPressStart, 600));
                TestGame.Press(game, Keys.Enter);
                Assert.True(TestGame.RunFramesUntil(game, () => TestGame.Top() is ConfirmScreen, 60));
                GameScreen warning = TestGame.Top();
                TestGame.Press(game, Keys.B);
                Assert.True(TestGame.RunFramesUntil(game, () => TestGame.Top() is ConfirmScreen && TestGame.Top() != warning, 60));
                TestGame.Press(game, Keys.A);
                Assert.True(TestGame.RunFramesUntil(game, () => TestGame.Top() is MainScreen && TestGame.Top().ControllingPlayer == PlayerIndex.One, 60));
                Assert.True(ScreenManager.Current.PrimaryPlayer.IsDefault);

                // Match Play, Traditional, System Link: refused, so no session is looked for.
                TestGame.Press(game, Keys.A, Keys.A, Keys.Down, Keys.Down, Keys.Down, Keys.A);
                Assert.IsType<MainScreen>(TestGame.Top());
            });
        }
    }
}
