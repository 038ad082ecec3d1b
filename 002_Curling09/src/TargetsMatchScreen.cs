/*
 * Sets up the HUD for a target match, draws a spinning target quad and outlines of ghost stones,
 * and keeps the cameras on the current end's target. LoadContent builds the map, song, log,
 * profile and score components and subscribes to the match manager's EndStarted and ShotStarted
 * events. MatchManager_EndStarted places and sizes targetDisplay from the manager's CurrentTarget.
 * EndCaptureCamera and Draw then read targetDisplay, and DrawOnIce draws it on the ice. Several
 * methods cast the screen manager's MatchManager to TargetMatchManager, so the screen expects that
 * manager type.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FarseerGames.FarseerPhysics;
using dadooGames;
using System.Net.NetworkInformation;
using Curling09.Data;
using Curling09.Net;
using Microsoft.Xna.Framework.Media;
using dadooGames.UI;

namespace Curling09
{
    internal class TargetsMatchScreen : MatchScreenBase
    {
        /// <summary>
        /// Scales the target's diameter to the quad size. For an extent of 3.6000001, the scale is
        /// 3.6000001 * 2 * 1.96, or about 14.11 on X and Z.
        /// </summary>
        internal const float TEXTURE_SCALE = 1.96f;
        private MapComponentBase map;
        private LogComponent log;
        private ScoreComponent score;
        private ProfileComponent profile;
        private SongDiplayComponent songDisplay;
        private Quad targetDisplay;
        private Quad stoneOutline;
        private Texture2D defaultOutline;
        private Dictionary<Color, Texture2D> outlineTextures;

        /// <summary>
        /// Gets/sets the speed the target display should spin in.
        /// </summary>
        public float SpinSpeed { get; set; }

        /// <summary>
        /// Gets or sets the camera that should be used to capture a snapshot
        /// at the end of the end.
        /// </summary>
        public override ICameraService EndCaptureCamera
        {
            // Each read resets the overhead camera and moves it over the target, keeping the
            // camera's reset height. It relies on targetDisplay having been positioned by
            // MatchManager_EndStarted.
            get
            {
                OverheadCamera.Reset();
                Vector3 pos = targetDisplay.Position;
                pos.Y = OverheadCamera.Position.Y;
                OverheadCamera.Position = pos;
                return OverheadCamera;
            }
        }


        /// <summary>
        /// Gets whether or not the use of stone-touching assistance is allowed.
        /// </summary>
        protected override bool AllowStoneAssistanceOutline
        {
            get { return false; }
        }


        /// <summary>
        /// Initializes a new instance of the TargetsMatchScreen class.
        /// </summary>
        public TargetsMatchScreen()
        {
            // Draw multiplies total game seconds by this value for the target's Y rotation, so 0.1
            // turns it about once every 63 seconds. The value is copied to the map only once in
            // LoadContent, so it must be set before then.
            SpinSpeed = 0.1f;
            outlineTextures = new Dictionary<Color, Texture2D>();
        }


        /// <summary>
        /// Gets the match settings text for loading.
        /// </summary>
        /// <param name="manager">The match manager to get the text for.</param>
        /// <returns>The match settings text.</returns>
        protected override string GetMatchSettingsText(MatchManagerBase manager)
        {
            // The format puts argument 5, the scoring label, before argument 4, the scoring name.
            // The end shown is the number of completed ends plus one, so the first end reads "1 of
            // N".
            TargetMatchManager targetManager = manager as TargetMatchManager;
            return string.Format("{0}\n{1} {2} of {3}\n{5}: {4}",
                Resources.Menu_Main_Targets,
                Resources.End_Targets, manager.NumberOfEndsCompleted + 1, manager.NumberOfEnds,
                targetManager.Scoring == TargetMatchScoring.AverageDistance ? Resources.Lobby_TargetScoring_AverageDistance : Resources.Lobby_TargetScoring_Closest,
                Resources.Lobby_TargetScoring
            );
        }


        /// <summary>
        /// Prepares the content for the screen.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();

            TargetMatchManager manager = this.ScreenManager.MatchManager as TargetMatchManager;

            //The manager may invalidate the target movement
            LocalShotInfoProvider.ValidateTargetMovement = false;

            // The log is placed relative to the title-safe area so it stays visible on screens
            // that crop the edges.
            Rectangle titleSafe = Game.GraphicsDevice.Viewport.TitleSafeArea;

            map = new TargetsMapComponent(this.ScreenManager.Game, manager);
            map.SpriteBatch = this.SpriteBatch;
            (map as TargetsMapComponent).SpinSpeed = this.SpinSpeed;
            map.Initialize();
            Components.Add(map);

            //  Initialize the song display
            songDisplay = new SongDiplayComponent(Game);
            songDisplay.TransitionManager = this.ScreenManager.TransitionManager;
            songDisplay.SpriteBatch = SpriteBatch;
            // The map's top-left corner is read after map.Initialize has run.
            songDisplay.Position = map.TopLeftCorner;
            songDisplay.Initialize();
            Components.Add(songDisplay);

            log = new LogComponent(this.ScreenManager.Game);
            log.SpriteBatch = this.SpriteBatch;
            log.Initialize();
            log.Position = new Vector2(titleSafe.X + 10, titleSafe.Y + 65);
            Components.Add(log);

            profile = new ProfileComponent(this.ScreenManager.Game);
            profile.SpriteBatch = this.SpriteBatch;
            profile.Initialize();
            Components.Add(profile);

            score = new ScoreComponent(this.ScreenManager.Game);
            score.MatchManager = this.ScreenManager.MatchManager;
            score.SpriteBatch = SpriteBatch;
            score.IncludeShotsRemaining = manager.NumberOfShotsPerTeam > 1;
            // The timeout counter is repositioned whenever the score component's top-right corner
            // moves, so it stays beside the score.
            score.TopRightChanged += new EventHandler((f, g) =>
                {
                    PositionTimeoutCounter();
                });
            score.Initialize();
            Components.Add(score);

            targetDisplay = new Quad(Game.GraphicsDevice);
            targetDisplay.MaxAnisotropy = 16;
            // Rotating by minus a quarter turn about X lays the quad flat on the ice plane.
            targetDisplay.Rotation = new Vector3(-(float)(Math.PI / 2.0), 0, 0);
            targetDisplay.DiffuseColor = Color.HotPink.ToVector3();
            targetDisplay.DiffuseTexture = Content.Load<Texture2D>("HUD/target-target");

            defaultOutline = Content.Load<Texture2D>("Models/Stone/stone-outline-circle");
            // Each team color maps to its own outline shape. With visual assistance on, DrawOnIce
            // looks up every ghost stone's color here, so a stone's color must be one of these
            // four keys.
            outlineTextures[CurlingGame.TEAM_COLORS[0]] = defaultOutline;
            outlineTextures[CurlingGame.TEAM_COLORS[1]] = Content.Load<Texture2D>("Models/Stone/stone-outline-star");
            outlineTextures[CurlingGame.TEAM_COLORS[2]] = Content.Load<Texture2D>("Models/Stone/stone-outline-square");
            outlineTextures[CurlingGame.TEAM_COLORS[3]] = Content.Load<Texture2D>("Models/Stone/stone-outline-triangle");

            stoneOutline = new Quad(this.ScreenManager.GraphicsDevice);
            stoneOutline.MaxAnisotropy = 4;
            // The Y scale is zero because the outline is a flat decal.
            stoneOutline.Scale = new Vector3(4.8f, 0f, 4.8f);
            stoneOutline.Rotation = new Vector3(-(float)(Math.PI / 2.0), 0, 0);
            stoneOutline.DiffuseTexture = defaultOutline;

            this.ScreenManager.MatchManager.EndStarted += this.MatchManager_EndStarted;
            this.ScreenManager.MatchManager.ShotStarted += this.end_ShotStarted;
        }


        /// <summary>
        /// Positions the timeout counter.
        /// </summary>
        private void PositionTimeoutCounter()
        {           
            // Puts the counter 10 pixels right of and 7 pixels below the score's top-right corner.
            Vector2 topRight = score.TopRight;
            topRight.X += 10f;
            topRight.Y += 7f;
            this.TimeoutCounter.Position = topRight;
        }


        /// <summary>
        /// Enables the current shot info provider.
        /// </summary>
        protected override void EnableCurrentProvider()
        {
            // Only the local provider has its target preset to the current end's target. This
            // happens before the base call enables the provider.
            if (this.CurrentProvider == LocalShotInfoProvider)
            {
                TargetMatchManager manager = this.ScreenManager.MatchManager as TargetMatchManager;
                LocalShotInfoProvider.TargetPosition = manager.CurrentTarget.Position;
            }

            base.EnableCurrentProvider();
        }

        private void MatchManager_EndStarted(EventArgs<End> e)
        {
            TargetMatchManager manager = this.ScreenManager.MatchManager as TargetMatchManager;
            ShotTarget t = manager.CurrentTarget;            
            // Sheet coordinates map to 3D with X unchanged and sheet Y becoming negative Z. Height
            // 0 puts the target on the ice.
            targetDisplay.Position = new Vector3(t.Position.X, 0, -t.Position.Y);
            targetDisplay.Scale = new Vector3(t.Extent * 2f * TEXTURE_SCALE, 0, t.Extent * 2f * TEXTURE_SCALE);

            Vector3 pos = targetDisplay.Position;
            // Moves the overhead camera to its default depth straight above the new target.
            pos.Y = OverheadCamera.DefaultDepth;
            OverheadCamera.Position = pos;
        }

        private void end_ShotStarted(EventArgs<Shot> e)
        {
            this.profile.Team = e.Target.Stone.Team;
            this.profile.ForeColor = e.Target.Stone.Team.Color;
            // Picks the singular message for the last shot and the formatted plural message
            // otherwise.
            if (ScreenManager.MatchManager.ShotsRemaining == 1)
            {
                log.AddItem(Resources.ShotSingle_Targets);
            }
            else
            {
                log.AddItem(string.Format(Resources.ShotMulti_Targets, ScreenManager.MatchManager.ShotsRemaining));
            }
        }


        /// <summary>
        /// Sets whether or not the current look of the screen is forward or not.
        /// </summary>
        /// <param name="isForward">True if the look is forward, otherwise false.</param>
        protected override void SetCameraIsForward(bool isForward)
        {
            base.SetCameraIsForward(isForward);

            // The map shows the forward orientation when the look is forward or when the stone
            // camera is active.
            map.IsForwardView = isForward || CurrentCamera == StoneCamera;
        }


        public override void Draw(GameTime gameTime)
        {
            Vector3 rotation = targetDisplay.Rotation;
            // The angle comes from total game time rather than an accumulated step, so the spin
            // stays continuous across frames.
            rotation.Y = (float)gameTime.TotalGameTime.TotalSeconds * SpinSpeed;
            targetDisplay.Rotation = rotation;            

            base.Draw(gameTime);
        }

        protected override void DrawOnIce(ICameraService theCamera, LightingModel lightingModel)
        {
            // Non-premultiplied blending lets the alpha of the target and outline textures show
            // the ice beneath.
            Game.GraphicsDevice.BlendState = BlendState.NonPremultiplied;

            targetDisplay.Draw(theCamera);

            foreach (StonePhysics sPhysics in this.ScreenManager.MatchManager.Physics)
            {
                // Only active ghost stones get an outline. TargetMatchManager.OnShotCompleting
                // marks each thrown stone as a ghost.
                if ((sPhysics.Active == true) && (sPhysics.IsGhost == true))
                {
                    Vector3 pos = sPhysics.Position3D;
                    // The outline is dropped to the ice surface and turned to match the stone's
                    // rotation.
                    pos.Y = 0f;
                    stoneOutline.Position = pos;
                    Vector3 rot = stoneOutline.Rotation;
                    rot.Y = sPhysics.Rotation;
                    stoneOutline.Rotation = rot;
                    if (ScreenManager.VisualAssistance)
                    {
                        // With assistance on, each team gets its own shape. Otherwise every team
                        // uses the circle, and in both cases the outline is tinted with the
                        // stone's color.
                        stoneOutline.DiffuseTexture = outlineTextures[sPhysics.Color];
                    }
                    else
                    {
                        stoneOutline.DiffuseTexture = defaultOutline;
                    }
                    stoneOutline.DiffuseColor = sPhysics.Color.ToVector3();

                    stoneOutline.Draw(theCamera);
                }
            }
        }


        /// <summary>
        /// Updates the state of all non-map HUD elements.  Called
        /// at the end of Draw().
        /// </summary>
        protected override void DrawHUD()
        {
            // The map and profile are hidden while the end-complete screen is showing.
            map.Visible = !EndCompleteScreenVisible;
            profile.Visible = !EndCompleteScreenVisible;
            base.DrawHUD();
        }

        protected override void OnEndSummaryShow()
        {
        }

        protected override void OnEndSummaryHide()
        {
        }


        public override void UnloadContent()
        {
            base.UnloadContent();

            songDisplay.Dispose();

            // The quads are set to null after disposal so that a later call skips them.
            if (targetDisplay != null)
            {
                targetDisplay.Dispose();
                targetDisplay = null;
            }

            if (stoneOutline != null)
            {
                stoneOutline.Dispose();
                stoneOutline = null;
            }
        }
    }
}
