using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Design;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Curling09.Data;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;

namespace Curling09
{
    /// <summary>
    /// A game screen for to host traditional curling matches.
    /// </summary>
    internal class TraditionalMatchScreen : MatchScreenBase
    {
        /// <summary>
        /// The map of the curling sheet
        /// </summary>
        MapComponentBase map;

        /// <summary>
        /// The logging component
        /// </summary>
        LogComponent log;

        /// <summary>
        /// The scoring component
        /// </summary>
        ScoreComponent score;

        /// <summary>
        /// The component that displays the profile picture and name
        /// </summary>
        ProfileComponent profile;

        /// <summary>
        /// The manager for displaying medals
        /// </summary>
        MedalManager medalManager;

        /// <summary>
        /// Displays information about the current song
        /// </summary>
        SongDiplayComponent songDisplay;

        /// <summary>
        /// Gets match status text.
        /// </summary>
        /// <param name="manager">The current match manager.</param>
        /// <returns>Status text.</returns>
        protected override string GetMatchSettingsText(MatchManagerBase manager)
        {
            // The cast is not checked, so this screen expects the match manager to be a
            // TraditionalMatchManager; any other manager gives a null here and fails on the next
            // line.
            var traditional = manager as TraditionalMatchManager;

            // The label has three cases: zero, three, and a fallback for any other count, so a
            // count such as five would be shown with the four-stone label.
            string freeGuardRule = traditional.FreeGuardRuleCount == 0 ? Resources.Lobby_FreeGuardRule_0 : traditional.FreeGuardRuleCount == 3 ? Resources.Lobby_FreeGuardRule_3 : Resources.Lobby_FreeGuardRule_4;


            // The end shown is one past the completed count, so with 2 of 8 ends done the text
            // reads "3 of 8"; a trailing "+" appears when extra ends are allowed.
            return string.Format("{0}\n{1} {2} of {3}{4}\n{5}: {6}",
                Resources.Menu_Main_Traditional,
                Resources.End_Traditional,
                manager.NumberOfEndsCompleted + 1,
                manager.NumberOfEnds,
                traditional.AllowExtraEnds ? "+" : string.Empty,
                Resources.Lobby_FreeGuardRule,
                freeGuardRule);
        }

        /// <summary>
        /// Loads the content and creates the HUD components.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();

            var safeArea = Game.GraphicsDevice.Viewport.TitleSafeArea;

            var medals = Content.Load<Texture2D>("medals");

            // Medals are placed against the bottom of the title safe area so they stay visible on
            // televisions that crop the edges.
            this.medalManager = new MedalManager(this.ScreenManager.Game, medals, 64, 68);
            this.medalManager.SpriteBatch = this.SpriteBatch;
            // One medal shows for 750 + 2500 + 750 = 4000 milliseconds in total.
            this.medalManager.StartingDuration = 750f;
            this.medalManager.OnDuration = 2500f;
            this.medalManager.EndingDuration = 750f;
            this.medalManager.TransitionManager = this.ScreenManager.TransitionManager;

            this.medalManager.Position = new Vector2(safeArea.X, safeArea.Bottom - 110);

            this.medalManager.MedalAwardedSound = Content.Load<SoundEffect>("Sounds/medal");

            this.Components.Add(medalManager);

            // The map is created and initialized before the song display because the song display
            // takes its position from the map's top-left corner.
            this.map = new TraditionalMapComponent(this.ScreenManager.Game, this.ScreenManager.MatchManager as TraditionalMatchManager);
            this.map.SpriteBatch = this.SpriteBatch;
            this.map.Initialize();
            this.Components.Add(map);
            
            this.songDisplay = new SongDiplayComponent(this.Game);
            this.songDisplay.TransitionManager = this.ScreenManager.TransitionManager;
            this.songDisplay.SpriteBatch = this.SpriteBatch;
            // The position is copied once at load time, so moving the map later does not move the
            // song display.
            this.songDisplay.Position = map.TopLeftCorner;
            this.songDisplay.Initialize();
            this.Components.Add(songDisplay);
            

            this.log = new LogComponent(this.ScreenManager.Game);
            this.log.SpriteBatch = this.SpriteBatch;
            this.log.Initialize();
            this.log.Position = new Vector2(safeArea.X + 10, safeArea.Y + 65);
            this.Components.Add(this.log);

            this.profile = new ProfileComponent(this.ScreenManager.Game);
            this.profile.SpriteBatch = this.SpriteBatch;
            this.profile.Initialize();
            this.Components.Add(this.profile);

            this.score = new ScoreComponent(this.ScreenManager.Game);
            this.score.MatchManager = this.ScreenManager.MatchManager;
            this.score.SpriteBatch = this.SpriteBatch;
            // The timeout counter follows the score board, and this handler repositions it
            // whenever the score board's top-right corner moves.
            this.score.TopRightChanged += (e, n) => PositionTimeoutCounter();
            this.score.Initialize();
            this.Components.Add(score);

            // These handlers are attached to the shared match manager and are not removed in
            // UnloadContent.
            this.ScreenManager.MatchManager.ShotStarted += new CurlingEventHandler<Shot>(end_ShotStarted);
            this.ScreenManager.MatchManager.MatchEvent += new MatchEventHandler(match_MatchEvent);
        }

        /// <summary>
        /// Properly positions the timeout counter
        /// </summary>
        private void PositionTimeoutCounter()
        {
            Vector2 topRight = score.TopRight;
            // The counter sits 10 pixels to the right of the score board's top-right corner and 7
            // pixels below it.
            topRight.X += 10;
            topRight.Y += 7;
            this.TimeoutCounter.Position = topRight;
        }

        /// <summary>
        /// Handles the MatchEvent event of the match control.
        /// </summary>
        /// <param name="type">The type of the match event.</param>
        /// <param name="playerInfo">The player the event applies to.</param>
        private void match_MatchEvent(MatchEventType type, PlayerInfo playerInfo)
        {
            // Medals are shown only for local players, but every match event is still written to
            // the log.
            if (playerInfo.Type == PlayerType.Local)
            {
                this.medalManager.Add(type);
            }
            this.log.AddItem(MedalResourceManager.GetName(type));
        }

        /// <summary>
        /// Handles the ShotStarted event of the guide control.
        /// </summary>
        /// <param name="e">The <see cref="Curling09.Data.EventArgs&lt;Shot&gt;"/> instance containing the event data.</param>
        private void end_ShotStarted(Curling09.Data.EventArgs<Shot> e)
        {
            this.profile.Team = e.Target.Stone.Team;
            this.profile.ForeColor = e.Target.Stone.Team.Color;
            // With exactly one shot left the singular text is used; otherwise the remaining count
            // is placed into the plural format.
            if (ScreenManager.MatchManager.ShotsRemaining == 1)
            {
                this.log.AddItem(Resources.ShotSingle_Traditional);
            }
            else
            {
                this.log.AddItem(string.Format(Resources.ShotMulti_Traditional, ScreenManager.MatchManager.ShotsRemaining));
            }
        }

        protected override void SetCameraIsForward(bool isForward)
        {
            base.SetCameraIsForward(isForward);

            // The map keeps its forward orientation while the stone camera is active, even if the
            // base class has not set the camera to forward.
            this.map.IsForwardView = isForward || this.CurrentCamera == this.StoneCamera;
        }

        /// <summary>
        /// Draws the HUD and toggles visibility of hud elements based
        /// on if the EndCompleteScreen is showing.
        /// </summary>
        protected override void DrawHUD()
        {
            // The map and profile are hidden while the end-complete screen is showing so they do
            // not draw over it. Visibility is set before the base draw so it takes effect on this
            // frame.
            this.map.Visible = !this.EndCompleteScreenVisible;
            this.profile.Visible = !this.EndCompleteScreenVisible;
            base.DrawHUD();
        }

        /// <summary>
        /// Unloads the content.
        /// </summary>
        public override void UnloadContent()
        {
            base.UnloadContent();
            // The song display is disposed on its own, after the base unload has run.
            this.songDisplay.Dispose();
        }
    }
}
