using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Curling09.Data;
using dadooGames.Awards;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Curling09.Tests
{
    /// <summary>
    /// The profile's jobs in the full game: its saved files and its awards. Each test keeps its
    /// saves in a folder of its own, and signs the profile in again from the usual folder when
    /// done.
    /// </summary>
    public class ProfileJobTests : IDisposable
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        readonly string storageRoot = Environment.GetEnvironmentVariable("XNA_STORAGE_ROOT");

        /// <summary>
        /// With the profile signed in, the next choice of storage device, for a load or a save,
        /// takes the test's folder.
        /// </summary>
        public ProfileJobTests()
        {
            TestGame.Run(SignIn);
            Environment.SetEnvironmentVariable("XNA_STORAGE_ROOT", folder);
            TestGame.Run(game => ScreenManager.Current.StorageDevice = null);
        }

        public void Dispose()
        {
            TestGame.EndMatch();
            Environment.SetEnvironmentVariable("XNA_STORAGE_ROOT", storageRoot);
            TestGame.Run(SignInAgain);
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        /// <summary>
        /// Start at "press start" signs the profile in, unless it is, and the main menu opens.
        /// </summary>
        static void SignIn(CurlingGame game)
        {
            Assert.True(TestGame.RunFramesUntil(game, () => TestGame.Top() is MainScreen && TestGame.Top().State == ScreenState.Visible, 600));
            if (ScreenManager.Current.PrimaryPlayer == null)
                TestGame.Press(game, Keys.Enter);
            Assert.True(TestGame.RunFramesUntil(game, () => AtTheMainMenu() && ScreenManager.Current.PrimaryPlayer.Gamer != null, 600));
        }

        /// <summary>
        /// Signs the profile out and in again; the storage device is chosen anew, in the folder
        /// XNA_STORAGE_ROOT names, and the profile is read from it.
        /// </summary>
        static void SignInAgain(CurlingGame game)
        {
            ScreenManager.Current.StorageDevice = null;
            Guide.SimulateSignOut(PlayerIndex.One);
            Assert.True(TestGame.RunFramesUntil(game, () => ScreenManager.Current.PrimaryPlayer == null, 600));
            SignIn(game);
        }

        /// <summary>
        /// The main menu is open for the player and no load or save is under way.
        /// </summary>
        internal static bool AtTheMainMenu()
        {
            return TestGame.Top() is MainScreen && TestGame.Top().State == ScreenState.Visible
                && TestGame.Top().ControllingPlayer == PlayerIndex.One
                && !ScreenManager.Current.Screens.Any(screen => screen is StorageDeviceScreen);
        }

        /// <summary>
        /// Two teams of the player's play a Traditional match of one end, one stone a team and no
        /// extra end, the rules the lobby keeps in the player's last match settings, which Match
        /// Play, Traditional applies. Each throws at no power (A alone) and is hogged, so the end
        /// is blank. A on the results then returns to the main menu, as the match is saved.
        /// </summary>
        static void PlayABlankEnd(CurlingGame game, Action endCompleted)
        {
            MatchSettings rules = ScreenManager.Current.PrimaryPlayer.LastMatchSettings;
            rules.NumberOfEnds = 1;
            rules.NumberOfShotsPerTeam = 1;
            rules.AllowExtraEnds = false;
            TestGame.Press(game, Keys.A);
            TestGame.Press(game, Keys.A);
            MatchManagerBase manager = ScreenManager.Current.MatchManager;
            TestGame.AddPlayerTeams(manager);
            Assert.True(ScreenManager.Current.RequestStart(PlayerIndex.One));
            for (int i = 0; i < 40 && !TestGame.RunFramesUntil(game, () => manager.NumberOfEndsCompleted > 0, 60); i++)
                TestGame.Press(game, Keys.A);
            Assert.Equal(1, manager.NumberOfEndsCompleted);
            endCompleted();

            Assert.True(TestGame.RunFramesUntil(game, () => TestGame.Top() is ResultsScreen && TestGame.Top().State == ScreenState.Visible, 600));
            TestGame.Press(game, Keys.A);
            Assert.True(TestGame.RunFramesUntil(game, AtTheMainMenu, 600));
        }

        /// <summary>
        /// In the trial a match that is left writes nothing. In the full game a match that ends
        /// writes the profile's files, with the tied match counted in the stats; a new sign-in
        /// reads back the stats, the options and the last match settings.
        /// </summary>
        [Fact]
        public void TheFullGameSavesTheProfileAfterAMatchAndASignInReadsItBack()
        {
            TestGame.Run(game =>
            {
                TestGame.StartMatch(new TraditionalMatchManager(game), 1, 1);
                ScreenManager.Current.DisposeMatch(null);
                Assert.True(TestGame.RunFramesUntil(game, AtTheMainMenu, 600));
                Assert.False(Directory.Exists(folder));

                FullGameJobTests.Bought(game, () =>
                {
                    PrimaryPlayer player = ScreenManager.Current.PrimaryPlayer;
                    int ties = player.Stats.LocalTies;
                    // As the options screen sets it.
                    player.Options.VisualAssistance = true;
                    PlayABlankEnd(game, () => { });
                    string[] files = Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Select(Path.GetFileName).OrderBy(name => name).ToArray();
                    Assert.Equal(new[] { "awards.xml", "lastsettings.xml", "medals.xml", "options.xml", "stats.xml" }, files);

                    SignInAgain(game);
                    PrimaryPlayer loaded = ScreenManager.Current.PrimaryPlayer;
                    Assert.NotSame(player, loaded);
                    Assert.Equal(ties + 1, loaded.Stats.LocalTies);
                    Assert.True(loaded.Options.VisualAssistance);
                    Assert.Equal(1, loaded.LastMatchSettings.NumberOfEnds);
                });
            });
        }

        /// <summary>
        /// The award pop-up's current award, or null while none shows.
        /// </summary>
        static int? PopUp(CurlingGame game)
        {
            AwardComponent popUp = game.Components.OfType<AwardComponent>().Single();
            AwardEvent? shown = (AwardEvent?)typeof(AwardDisplayComponent)
                .GetProperty("CurrentEvent", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(popUp);
            return shown.HasValue ? shown.Value.AwardID : (int?)null;
        }

        /// <summary>
        /// In the trial the award manager of a player who signs in (with no saves) is off. In the
        /// full game the blank end unlocks Blank End for the player and its pop-up shows; the
        /// match's medals are counted for the player when it ends.
        /// </summary>
        [Fact]
        public void TheFullGameUnlocksAnAwardInPlayAndShowsItsPopUp()
        {
            TestGame.Run(game =>
            {
                SignInAgain(game);
                Assert.False(ScreenManager.Current.AwardManager.Enabled);
                FullGameJobTests.Bought(game, () =>
                {
                    PrimaryPlayer player = ScreenManager.Current.PrimaryPlayer;
                    AwardManager awards = ScreenManager.Current.AwardManager;
                    PlayABlankEnd(game, () =>
                    {
                        Assert.True(player.Awards.GetProgress(awards.ByID(CurlingAwardManager.BLANK_END)).Unlocked.HasValue);
                        Assert.True(TestGame.RunFramesUntil(game, () => PopUp(game) == CurlingAwardManager.BLANK_END, 30));
                    });
                    Assert.Equal(1, player.MatchEvents[MatchEventType.ShooterHogged]);
                });
            });
        }
    }
}
