/*
 * Runs a curling match on screen: the constructor subscribes to the match manager's match, end,
 * shot, collision and shooting events, and LoadContent builds the scenery, stone quads, shot
 * providers, HUD components and cameras once. When a shot starts, the matching local, AI or
 * network provider becomes CurrentProvider. HandleInput then polls that provider on each update
 * and, once it reports input, passes that input to the match manager's Shoot, then advances the
 * match and the cameras. Between ends a summary screen is shown over the overhead camera; its
 * timer sets a flag that the next HandleInput reads to restore the camera and start the end. Draw
 * renders a reflection pass of terrain, trees and stones onto the ice, then the full scene and a
 * sprite-batch HUD. With end captures enabled, each finished end is also rendered into an
 * off-screen target and copied into a texture.
 */
using System;
using System.Collections.Generic;
using Curling09.AI;
using Curling09.Data;
using dadooGames;
using dadooGames.Terrain;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Sheet = Curling09.Data.Sheet;

namespace Curling09
{
    /// <summary>
    ///S: MatchScreen
    /// 
    /// This screen is used to show all curling matches.
    /// The specific implementation should be overwritten
    /// for each match type ( Network, Local, AI )
    /// </summary>
    internal abstract class MatchScreenBase : GameScreen
    {
        //     F i e l d s
        #region Fields

        Vector2 sweepingRumble = new Vector2(0.075f, 0.035f);

        //=====================================================================
        //  Common Fields
        //=====================================================================

        LocalShotInfoProvider localProvider;
        /// <summary>
        /// Shot providers for AI and network shooters, created disabled in LoadContent;
        /// end_ShotStarted points CurrentProvider at one of them or at the local provider, and
        /// EnableCurrentProvider switches it on.
        /// </summary>
        AIShotInfoProvider aiProvider;
        NetworkShotInfoProvider networkProvider;
        /// <summary>
        /// Off-screen target and its pixel buffer, created in LoadContent only when
        /// EnableEndCaptures is already true; Capture draws into the target and copies its pixels
        /// out through captureData.
        /// </summary>
        RenderTarget2D captureTarget;
        Color[] captureData;
        /// <summary>
        /// One texture per completed end while captures are enabled; match_Started disposes and
        /// clears every texture here when a new match begins.
        /// </summary>
        List<Texture2D> endCaptures;
        /// <summary>
        /// Trigger pulse inputs whose averaged Value becomes the sweeping speed; both raise
        /// TriggerPulse_Pulse, which plays a sweep sound only when pulseTimer has expired.
        /// </summary>
        PulseInput leftTriggerPulse;
        /// <summary>
        /// Created with a 0.25 period, reset after each sweep sound played and advanced in Update,
        /// so it spaces out the sweep sounds.
        /// </summary>
        UpdateTimer pulseTimer;
        /// <summary>
        /// Flipped on each played sweep so the two sweep sounds alternate.
        /// </summary>
        bool pulseSwap;
        PulseInput rightTriggerPulse;
        /// <summary>
        /// Instanced stone mesh; the transform and colour arrays hold one slot per stone, are sized
        /// in match_Started and are refilled on every scene and reflection draw.
        /// </summary>
        InstancedStoneModel stoneModel;
        Matrix[] stoneModelTransforms;
        Vector3[] stoneModelColors;
        /// <summary>
        /// Summary screen reused for every end after the first; its TimerExpired handler sets
        /// canStartNextEnd instead of starting the end itself.
        /// </summary>
        EndCompleteScreen endCompleteScreen;
        /// <summary>
        /// Attached to each pause screen's Dismissed event so that closing the pause screen resumes
        /// the match.
        /// </summary>
        EventHandler pauseScreenExited;
        /// <summary>
        /// Camera that was active before the end summary switched to the overhead view; HandleInput
        /// restores it when the next end starts.
        /// </summary>
        ICameraService previousCamera;
        /// <summary>
        /// Set by the summary timer and read by HandleInput, which starts the current end and
        /// clears the flag again.
        /// </summary>
        bool canStartNextEnd;
        /// <summary>
        /// Delegate bound to DrawReflection and handed to the ice surface, which calls it during
        /// its reflection pass.
        /// </summary>
        Mirror.Renderer reflectionRenderer;

        //=====================================================================
        //  Scenery fields
        //=====================================================================

        protected Vector4 ambientColor = new Vector4(0.12F, 0.13F, 0.15F, 1.0F);
        /// <summary>
        /// Shared light set of a grey ambient and one straight-down directional light, passed to
        /// trees, grass, stones and DrawOnIce.
        /// </summary>
        LightingModel lightingModel;
        Sky skybox;
        /// <summary>
        /// Terrain model; LoadContent reads its Tag as height-map data and caches its absolute bone
        /// transforms once.
        /// </summary>
        Model terrain;
        Matrix[] terrainBoneTransforms;
        HeightMapInfo heightMapInfo;
        /// <summary>
        /// Four instanced tree models drawn in both the scene and the reflection pass.
        /// </summary>
        InstancedTreeModel treeA;
        InstancedTreeModel treeB;
        InstancedTreeModel treeC;
        InstancedTreeModel treeD;
        /// <summary>
        /// Instanced grass, drawn only in the main scene, not in the reflection.
        /// </summary>
        InstancedModel grassA;
        /// <summary>
        /// Collision sounds; match_StoneCollision picks one from the collision angle.
        /// </summary>
        SoundEffect stoneSoft;
        SoundEffect stoneHard;
        /// <summary>
        /// Sweep sounds, alternated through pulseSwap.
        /// </summary>
        SoundEffect sweeping1;
        SoundEffect sweeping2;

        /// <summary>
        /// Flat shadow quad moved under each active, non-ghost stone and drawn once per stone.
        /// </summary>
        Quad stoneShadow;

        /// <summary>
        /// Cloud layer, updated every frame in Update and given the current camera by
        /// UpdateCameras.
        /// </summary>
        CloudComponent clouds;
        /// <summary>
        /// Reflective ice quad sized from the sheet dimensions; it runs the reflection pass through
        /// reflectionRenderer before the main scene is drawn.
        /// </summary>
        IceSurface iceSurface;
        /// <summary>
        /// Sheet model built from the match sheet dimensions and drawn under the reflection quad.
        /// </summary>
        IceModel sheetModel;

        /// <summary>
        /// One outline quad per team shape, each tinted with one of the first four team colours.
        /// </summary>
        Quad stoneOutlineCircle;
        Quad stoneOutlineStar;
        Quad stoneOutlineSquare;
        Quad stoneOutlineTriangle;

        /// <summary>
        /// Maps a team colour to its outline quad; DrawScene looks up each stone's colour here, so
        /// while outlines are drawn every stone colour must be one of those four keys.
        /// </summary>
        Dictionary<Color, Quad> outlines;

        #endregion

        //      P r o p e r t i e s
        #region Properties

        /// <summary>
        /// The content MAnager
        /// </summary>
        protected ContentManager Content { get; private set; }

        /// <summary>
        /// The spritebatch
        /// </summary>
        protected SpriteBatch SpriteBatch { get; private set; }

        /// <summary>
        /// The current type of provider in use
        /// </summary>
        protected ShotInfoProviderBase CurrentProvider { get; private set; }

        /// <summary>
        /// The local provider
        /// </summary>
        protected LocalShotInfoProvider LocalShotInfoProvider
        {
            get { return localProvider; }
        }
        
        /// <summary>
        /// The Network provider
        /// </summary>
        protected NetworkShotInfoProvider NetworkShotInfoProvider
        {
            get { return networkProvider; }
        }
        
        /// <summary>
        /// The current camera that we are seeing the game from
        /// </summary>
        protected ICameraService CurrentCamera { get; set; }
        
        /// <summary>
        /// The free camera (position and angle is independent)
        /// </summary>
        protected FreeCamera FreeCamera { get; private set; }
        
        /// <summary>
        /// The camera that is focused behind the stone as it slides
        /// </summary>
        protected TargetedCamera StoneCamera { get; private set; }

        /// <summary>
        /// The camera seen from above and looking down the sheet
        /// </summary>
        protected OverheadCamera OverheadCamera { get; private set; }

        /// <summary>
        /// The camera view focused on the house (behind) that views hog-to-hog
        /// </summary>
        protected XCamera RearHouseCamera { get; private set; }

        /// <summary>
        /// The camera view focused on the house (from the front) that views hog-to-hog
        /// </summary>
        protected XCamera FrontHouseCamera { get; private set; }

        /// <summary>
        /// The sweeping component that handles the sweeping display
        /// </summary>
        protected SweepingComponent SweepingComponent { get; private set; }

        /// <summary>
        /// Exposes the live capture list rather than a copy; the textures in it are disposed when
        /// the next match starts.
        /// </summary>
        internal List<Texture2D> EndCaptures
        {
            get { return endCaptures; }
        }

        /// <summary>
        /// Single-player presence for local matches and online versus otherwise; OnVisible combines
        /// it with InitialPresenceMode using a bitwise or.
        /// </summary>
        protected virtual GamerPresenceMode MatchPresenceMode
        {
            get
            {
                return ScreenManager.MatchManager.IsLocal ? GamerPresenceMode.SinglePlayer : GamerPresenceMode.OnlineVersus;
            }
        }

        /// <summary>
        /// Presence flag added to the match mode when the screen appears; match_EndCompleted later
        /// replaces it with winning, losing or tied.
        /// </summary>
        protected virtual GamerPresenceMode InitialPresenceMode
        {
            get { return GamerPresenceMode.ScoreIsTied; }
        }

        /// <summary>
        /// Must be set before LoadContent, which only creates the capture target when this is true;
        /// match_EndCompleted also checks it before calling Capture.
        /// </summary>
        public bool EnableEndCaptures
        {
            get;
            set;
        }

        /// <summary>
        /// Reading this property resets the overhead camera each time, so a capture always starts
        /// from that camera's reset view.
        /// </summary>
        public virtual ICameraService EndCaptureCamera
        {
            get
            {
                OverheadCamera.Reset();
                return OverheadCamera;
            }
        }

        protected ShotTrailComponent ShotTrailComponent { get; private set; }

        /// <summary>
        /// Shot countdown started for every shooter that is not AI and stopped in HandleInput when
        /// a shot is taken.
        /// </summary>
        protected TimeoutCounter TimeoutCounter { get; private set; }

        /// <summary>
        /// Timer polled in HandleInput so that, in matches that are not local, local aim data is
        /// sent only when it has expired.
        /// </summary>
        protected UpdateTimer AimTimer { get; private set; }

        // Game TimeSpan to track the collision time
        protected GameTime GameTime { get; private set; }

        /// <summary>
        /// Guards LoadContent so that a second call returns without reloading anything.
        /// </summary>
        protected bool HasLoadedContent { get; private set; }

        /// <summary>
        /// Set in match_Started; until then Draw only clears the screen, so the stone arrays exist
        /// before DrawScene uses them.
        /// </summary>
        protected bool HasMatchStarted { get; private set; }

        /// <summary>
        /// True from the moment the end summary is added until its timer handler closes it.
        /// </summary>
        protected bool EndCompleteScreenVisible
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether vibration is required for 
        /// duplicate sounds, such as collisions
        /// </summary>
        protected bool VibrateOnDuplicateCollisions { get; set; }

        /// <summary>
        /// Gets the match settings text
        /// </summary>
        public string MatchSettingsText
        {
            // Returns null when there is no screen manager or match manager; otherwise it returns
            // the subclass text, which is empty by default, and HandleInput uses it as the pause
            // screen title.
            get
            {
                if (ScreenManager != null && ScreenManager.MatchManager != null)
                {
                    return GetMatchSettingsText(ScreenManager.MatchManager);
                }
                return null;
            }
        }

        /// <summary>
        /// Gets a value indicating whether to allow assistance in seeing the shot
        /// </summary>
        protected virtual bool AllowStoneAssistanceOutline
        {
            // Subclasses can return false to turn off the team outlines; DrawScene also needs
            // ScreenManager.VisualAssistance to be set.
            get { return true; }
        }

        #endregion

        //      C o n s t r u c t o r
        #region Constructor
        /// <summary>
        /// Constructor for the object
        /// </summary>
        public MatchScreenBase()
        {
            // Re-enables camera switching, which UpdateCameras checks before reading the camera
            // keys.
            CurlingGame.PreventCameraChange = false;
            VibrateOnDuplicateCollisions = true;
            TransitionOnTime = TimeSpan.FromMilliseconds(250.0);
            endCaptures = new List<Texture2D>();

            // Handlers are attached to the match manager that exists at construction, so that
            // manager must already be present when the screen is created.
            ScreenManager.MatchManager.MatchStarted += match_Started;
            ScreenManager.MatchManager.EndPrepared += match_EndPrepared;
            ScreenManager.MatchManager.EndStarted += match_EndStarted;
            ScreenManager.MatchManager.EndCompleted += match_EndCompleted;
            ScreenManager.MatchManager.ShotStarted += end_ShotStarted;
            ScreenManager.MatchManager.ShotSkipped += end_ShotSkipped;
            ScreenManager.MatchManager.ShotCompleted += end_ShotCompleted;
            ScreenManager.MatchManager.StoneCollision += match_StoneCollision;
            ScreenManager.MatchManager.Shooting += match_Shooting;

            // Resumes only if a match manager still exists when the pause screen is dismissed.
            pauseScreenExited = (e, n) =>
            {
                if (ScreenManager.MatchManager != null)
                {
                    ScreenManager.MatchManager.ResumeMatch();
                }
            };

            // Creating the delegate once here lets every reflection pass reuse it.
            reflectionRenderer = DrawReflection;
            // Filled in LoadContent once the outline quads exist.
            outlines = new Dictionary<Color, Quad>();
        }
        #endregion

        //      M e t h o d s
        #region Methods
        /// <summary>
        /// Raised when visible
        /// </summary>
        protected override void OnVisible()
        {
            // Presence is the match mode combined with the initial mode, for example single player
            // plus score tied for a local match.
            base.OnVisible();

            // set the presence
            ScreenManager.PrimaryPlayer.UpdatePresence(MatchPresenceMode | InitialPresenceMode);
        }

        /// <summary>
        /// Hook for subclasses to describe their match settings; the base returns an empty string.
        /// </summary>
        protected virtual string GetMatchSettingsText(MatchManagerBase manager)
        {
            return string.Empty;
        }

        /// <summary>
        /// Used to load the content for the match screen and all pieces
        /// contained within [Called by base]
        /// </summary>
        public override void LoadContent()
        {
            // Make sure the load is done once
            if (HasLoadedContent)
            {
                // A second call returns here, so components and content are never created twice.
                return;
            }
            HasLoadedContent = true;

            // Timer built with a 0.06666667 period; end_ShotStarted resets it for local shooters.
            AimTimer = new UpdateTimer(0.06666667F, true);

            // The AI lookup table is loaded through the game's content manager, not the screen's,
            // so the screen's Content.Unload does not release it.
            ScreenManager.MatchManager.ShotInfoTable = Game.Content.Load<ShotInfoTable>("AI/lookuptable");

            //  Initialize our content manager ( Shared across the game )
            Content = new ContentManager(Game.Services, "Content");

            //  Get our graphics device and sprite batch
            GraphicsDevice device = ScreenManager.GraphicsDevice;
            // One sprite batch shared by the HUD components, the providers and DrawHUD.
            SpriteBatch = new SpriteBatch(device);

            // The summary runs with a Duration of 5.0, with ticking from 3, and loads its content
            // once here for reuse by every end.
            endCompleteScreen = new EndCompleteScreen();
            endCompleteScreen.Duration = 5.0F;
            endCompleteScreen.TickStart = 3;
            endCompleteScreen.TickSound = Content.Load<SoundEffect>("Sounds/timer-tick");
            endCompleteScreen.LoadContent();
            // The handler closes the summary only while no start is pending and the match manager
            // reports ready; the next end itself is started later in HandleInput.
            endCompleteScreen.TimerExpired += (e, n) =>
            {
                if (!canStartNextEnd && ScreenManager.MatchManager.IsReady)
                {
                    endCompleteScreen.Exit();
                    EndCompleteScreenVisible = false;
                    canStartNextEnd = true;
                }
            };

            //  Load skybox
            skybox = Content.Load<Sky>("Models/Sky/skybox");
            // The clouds are updated and drawn by this screen directly instead of through
            // Components.
            clouds = new CloudComponent(Game);
            clouds.Content = Content;
            clouds.Initialize();

            treeA = Content.Load<InstancedTreeModel>("Models/Tree/tree-a");
            treeB = Content.Load<InstancedTreeModel>("Models/Tree/tree-b");
            treeC = Content.Load<InstancedTreeModel>("Models/Tree/tree-c");
            treeD = Content.Load<InstancedTreeModel>("Models/Tree/tree-d");

            grassA = Content.Load<InstancedModel>("Models/Grass/grass-a");

            stoneSoft = Content.Load<SoundEffect>("Sounds/stone-soft");
            stoneHard = Content.Load<SoundEffect>("Sounds/stone-hard");

            // The shot trail is updated and drawn by the screen, with its camera set in
            // HandleInput.
            ShotTrailComponent = new ShotTrailComponent(Game);
            ShotTrailComponent.Initialize();

            // Added to Components, so it is drawn with the other components through DrawHUD.
            TimeoutCounter = new TimeoutCounter(Game);
            TimeoutCounter.SpriteBatch = SpriteBatch;
            TimeoutCounter.Position = new Vector2(100, 100);
            TimeoutCounter.Initialize();
            TimeoutCounter.ForeColor = Color.Black;
            TimeoutCounter.Font = Content.Load<SpriteFont>("Fonts/font2");
            TimeoutCounter.TickStart = 5;
            TimeoutCounter.TickSound = Content.Load<SoundEffect>("Sounds/timer-tick");
            Components.Add(TimeoutCounter);

            // The sweeping component
            SweepingComponent = new SweepingComponent(Game);
            // Shares the match manager so it can show the current sweeping state.
            SweepingComponent.SpriteBatch = SpriteBatch;
            SweepingComponent.MatchManager = ScreenManager.MatchManager;
            // Hidden until a local player's shot is released (match_Shooting), and hidden again on
            // any collision or when the shot completes.
            SweepingComponent.Visible = false;
            SweepingComponent.Initialize();
            Components.Add(SweepingComponent);

            // Additional debug renderer ( Used for AI shot generation )
            if (EnableEndCaptures)
            {
                // Matches the back-buffer size and format so a capture looks like the on-screen
                // view; captureData holds one colour per pixel, e.g. 1280×720 gives 921,600
                // entries.
                captureTarget = new RenderTarget2D(device, device.PresentationParameters.BackBufferWidth, device.PresentationParameters.BackBufferHeight, false, device.DisplayMode.Format, device.PresentationParameters.DepthStencilFormat, device.PresentationParameters.MultiSampleCount, RenderTargetUsage.DiscardContents);
                captureData = new Color[captureTarget.Width * captureTarget.Height];
            }

            // The local provider reads the screen manager's input and draws its aids with the
            // shared sprite batch.
            localProvider = new LocalShotInfoProvider(Game);
            localProvider.InputManager = ScreenManager.InputManager;
            localProvider.SpriteBatch = SpriteBatch;
            localProvider.Enabled = false;
            // Target movement checking is turned on only for the local provider.
            localProvider.ValidateTargetMovement = true;
            localProvider.Initialize();

            // The network provider is fed by the match manager's shot and aim readers rather than
            // by local input.
            networkProvider = new NetworkShotInfoProvider(Game, ScreenManager.MatchManager.ShotInfoReader, ScreenManager.MatchManager.AimInfoReader);
            networkProvider.Enabled = false;
            networkProvider.Initialize();

            // The AI provider gets its agent per shot in end_ShotStarted.
            aiProvider = new AIShotInfoProvider(ScreenManager.Game);
            aiProvider.SpriteBatch = SpriteBatch;
            aiProvider.Enabled = false;
            aiProvider.Initialize();

            // Load our terrain
            terrain = Content.Load<Model>("Models/Terrain/level1");

            // The terrain bone transforms
            heightMapInfo = terrain.Tag as HeightMapInfo;
            // Absolute bone transforms are copied once here; DrawScene and DrawReflection index
            // them by each mesh's parent bone.
            terrainBoneTransforms = new Matrix[terrain.Bones.Count];
            terrain.CopyAbsoluteBoneTransformsTo(terrainBoneTransforms);

            // Get the stone model
            stoneModel = Content.Load<InstancedStoneModel>("Models/Stone/stone");

            //  Create our lighting model
            lightingModel = new LightingModel();
            // Lighting shared by the instanced models; the terrain uses the separate ambientColor
            // field instead.
            lightingModel.AmbientColor = new Color(0.5F, 0.5F, 0.5F);
            lightingModel.Add(new DirectionalLight()
            {
                DiffuseColor = new Color(0.5F, 0.5F, 0.5F),
                Direction = new Vector3(0, -1, 0)
            });

            // Sheet dimensions are in metres and are turned into world units with
            // Conversions.MetersToUnits wherever positions are built.
            Sheet.SheetDimensions dimensions = ScreenManager.MatchManager.Sheet.Dimensions;

            // Scale of 5.04 on X and Z with zero on Y, turned −90° about X so the quad lies flat
            // on the ice.
            stoneShadow = new Quad(ScreenManager.GraphicsDevice);
            stoneShadow.MaxAnisotropy = 4;
            stoneShadow.Scale = new Vector3(5.04F, 0, 5.04F);
            stoneShadow.Rotation = new Vector3(MathHelper.PiOver2 * -1, 0, 0);
            stoneShadow.DiffuseTexture = Content.Load<Texture2D>("Models/Stone/stone-shadow");

            iceSurface = new IceSurface();
            iceSurface.GraphicsDevice = ScreenManager.GraphicsDevice;
            iceSurface.Content = Content;
            iceSurface.ReflectionQuality = 0.5F;
            iceSurface.ReflectionStrength = 0.08F;
            // Width is applied on X and length on Z, and the quad is shifted half its length along
            // negative Z, the same direction the house cameras use.
            float iceLength = Conversions.MetersToUnits(dimensions.Length);
            float iceWidth = Conversions.MetersToUnits(dimensions.Width);
            iceSurface.Scale = new Vector3(iceWidth, 0, iceLength);
            iceSurface.Position = new Vector3(0, 0, -iceLength / 2.0F);
            iceSurface.Rotation = new Vector3(-MathHelper.PiOver2, 0, 0);
            iceSurface.LoadContent();
            // The normal texture is assigned after the surface has loaded its own content.
            iceSurface.NormalTexture = Content.Load<Texture2D>("Models/Ice/normal");

            sheetModel = new IceModel();
            sheetModel.GraphicsDevice = ScreenManager.GraphicsDevice;
            sheetModel.Content = Content;
            sheetModel.MatchSheet = dimensions;
            sheetModel.LoadContent();

            // Cameras are built after the sheet dimensions are known, and InitializeCameras also
            // chooses the first CurrentCamera.
            InitializeCameras();

            // PulseValue 0.5, DecayValue 0.03 and at least 100 ms between pulses; the right
            // trigger copies all three so both triggers behave the same.
            leftTriggerPulse = new PulseInput();
            leftTriggerPulse.Button = Buttons.LeftTrigger;
            leftTriggerPulse.PulseValue = 0.5F;
            leftTriggerPulse.DecayValue = 0.03F;
            leftTriggerPulse.MinimumInterval = TimeSpan.FromMilliseconds(100.0);
            leftTriggerPulse.Pulse += TriggerPulse_Pulse;

            rightTriggerPulse = new PulseInput();
            rightTriggerPulse.Button = Buttons.RightTrigger;
            rightTriggerPulse.PulseValue = leftTriggerPulse.PulseValue;
            rightTriggerPulse.DecayValue = leftTriggerPulse.DecayValue;
            rightTriggerPulse.MinimumInterval = leftTriggerPulse.MinimumInterval;
            rightTriggerPulse.Pulse += TriggerPulse_Pulse;

            // Two sweep sounds that TriggerPulse_Pulse alternates between.
            sweeping1 = Content.Load<SoundEffect>("Sounds/sweep1");
            sweeping2 = Content.Load<SoundEffect>("Sounds/sweep2");
            float playSweepTime = 0.25F;
            // Passed false as its second argument, unlike AimTimer; each played sweep resets it,
            // so sweep sounds come at most once per 0.25 period.
            pulseTimer = new UpdateTimer(playSweepTime, false);

            // Each shape starts at 4.80 and is scaled per shape: 1.3 for circle and square, 1.75
            // for the star and 1.65 for the triangle, so the circle is 6.24 across and the star
            // 8.4.
            stoneOutlineCircle = new Quad(ScreenManager.GraphicsDevice);
            stoneOutlineCircle.MaxAnisotropy = 4;
            stoneOutlineCircle.Scale = new Vector3(4.80F, 0, 4.80F) * 1.3F;
            stoneOutlineCircle.Rotation = new Vector3(MathHelper.PiOver2 * -1, 0, 0);
            stoneOutlineCircle.DiffuseColor = CurlingGame.TEAM_COLORS[0].ToVector3();
            stoneOutlineCircle.DiffuseTexture = Content.Load<Texture2D>("Models/Stone/stone-circle");

            stoneOutlineStar = new Quad(ScreenManager.GraphicsDevice);
            stoneOutlineStar.MaxAnisotropy = 4;
            stoneOutlineStar.Scale = new Vector3(4.80F, 0, 4.80F) * 1.75F;
            // The star alone is also turned by Pi about Y.
            stoneOutlineStar.Rotation = new Vector3(MathHelper.PiOver2 * -1, MathHelper.Pi, 0);
            stoneOutlineStar.DiffuseColor = CurlingGame.TEAM_COLORS[1].ToVector3();
            stoneOutlineStar.DiffuseTexture = Content.Load<Texture2D>("Models/Stone/stone-star");

            stoneOutlineSquare = new Quad(ScreenManager.GraphicsDevice);
            stoneOutlineSquare.MaxAnisotropy = 4;
            stoneOutlineSquare.Scale = new Vector3(4.80F, 0, 4.80F) * 1.3F;
            stoneOutlineSquare.Rotation = new Vector3(MathHelper.PiOver2 * -1, 0, 0);
            stoneOutlineSquare.DiffuseColor = CurlingGame.TEAM_COLORS[2].ToVector3();
            stoneOutlineSquare.DiffuseTexture = Content.Load<Texture2D>("Models/Stone/stone-square");

            stoneOutlineTriangle = new Quad(ScreenManager.GraphicsDevice);
            stoneOutlineTriangle.MaxAnisotropy = 4;
            stoneOutlineTriangle.Scale = new Vector3(4.80F, 0, 4.80F) * 1.65F;
            stoneOutlineTriangle.Rotation = new Vector3(MathHelper.PiOver2 * -1, 0, 0);
            stoneOutlineTriangle.DiffuseColor = CurlingGame.TEAM_COLORS[3].ToVector3();
            stoneOutlineTriangle.DiffuseTexture = Content.Load<Texture2D>("Models/Stone/stone-triangle");

            // Keys are the first four team colours, each mapped to the quad tinted with that
            // colour.
            outlines[CurlingGame.TEAM_COLORS[0]] = stoneOutlineCircle;
            outlines[CurlingGame.TEAM_COLORS[1]] = stoneOutlineStar;
            outlines[CurlingGame.TEAM_COLORS[2]] = stoneOutlineSquare;
            outlines[CurlingGame.TEAM_COLORS[3]] = stoneOutlineTriangle;

            // Resets the game's elapsed time once loading is done, so the next update does not
            // receive one large time step.
            Game.ResetElapsedTime();

            // The intro music fades over 2000.
            ScreenManager.AudioManager.FadeOutIntro(2000.0F);
        }
        
        /// <summary>
        /// Raised when the trigger is pulsed
        /// </summary>
        private void TriggerPulse_Pulse(object sender, EventArgs e)
        {
            // Either trigger can raise this; while pulseTimer is still running the pulse is
            // ignored completely, with no sound and no rumble.
            if (pulseTimer.HasExpired)
            {
                pulseTimer.Reset();

                // There is no sweep feedback when there is no current stone or once it has
                // collided.
                StonePhysics stone = ScreenManager.MatchManager.CurrentStone;

                if (stone != null && !stone.HasCollided)
                {
                    // Volume is the sweeping speed plus 0.2, clamped to 0–1: speed 0.5 gives 0.7,
                    // speed 0 gives 0.2, and 0.8 or more gives 1.
                    float volume = MathHelper.Clamp(ScreenManager.MatchManager.SweepingSpeed + 0.2F, 0.0F, 1.0F);
                    // Toggling before the check makes consecutive pulses play sweep1, then sweep2,
                    // then sweep1 again.
                    pulseSwap = !pulseSwap;
                    if (pulseSwap)
                    {
                        sweeping1.Play(volume, 0.0F, 0.0F);
                    }
                    else
                    {
                        sweeping2.Play(volume, 0.0F, 0.0F);
                    }

                    // Rumble of 1000 with the sweepingRumble strengths (0.075, 0.035) goes only to
                    // the controlling player, if there is one.
                    if (ControllingPlayer != null)
                    {
                        PlayerIndex index = ControllingPlayer.Value;
                        ScreenManager.VibrationManager.AddVibration(index, 1000, sweepingRumble);
                    }
                }
            }
        }

        /// <summary>
        /// Setup the cameras.
        /// Cab be overriden to change the camera settings.
        /// Should set the <see cref="CurrentCamera"/> property after being called.
        /// </summary>
        protected virtual void InitializeCameras()
        {
            // Distance is the sheet length minus FootLineToBackLine and BackLineToTeeLine; the
            // overhead camera sits 80 units up at minus that distance in units.
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Sheet.SheetDimensions dimensions = ScreenManager.MatchManager.Sheet.Dimensions;
            float distance = dimensions.Length - dimensions.FootLineToBackLine - dimensions.BackLineToTeeLine;

            //This follows the stone
            FreeCamera = new FreeCamera(viewport, new Vector3(0, 5, 0), 0.0F,  -0.2F);
            // The stone camera starts 5 units above the origin; UpdateCameras later makes it
            // follow the current stone.
            StoneCamera = new TargetedCamera(MathHelper.PiOver4, viewport.AspectRatio);
            StoneCamera.Position = new Vector3(0, 5, 0);

            // All perspective cameras use a quarter-pi field of view and the viewport's aspect
            // ratio.
            OverheadCamera = new OverheadCamera(MathHelper.PiOver4, viewport.AspectRatio);
            OverheadCamera.Position = new Vector3(0, 80, -Conversions.MetersToUnits(distance));
            
            Vector3 center = new Vector3();
            center.X = 0;
            center.Y = 0;
            // Both house cameras aim at this point on the centre line, the length minus
            // FootLineToBackLine minus a further 3.6576 metres down negative Z.
            center.Z = -Conversions.MetersToUnits(dimensions.Length - dimensions.FootLineToBackLine - 3.6576F);

            RearHouseCamera = new XCamera(MathHelper.PiOver4, viewport.AspectRatio);
            RearHouseCamera.Target = center;

            FrontHouseCamera = new XCamera(MathHelper.PiOver4, viewport.AspectRatio);
            FrontHouseCamera.Target = center;
            
            // The rear camera sits at Z = −length, 20 up; the front camera goes the other way from
            // the target by two-thirds of that gap: with a target at −100 and the rear at −130,
            // the front gets −100 + 30 / 1.5 = −80.
            float frontZ = center.Z;
            center.Z = -Conversions.MetersToUnits(dimensions.Length);
            center.Y = 20;
            RearHouseCamera.Position = center;
            center.Z = frontZ + (frontZ - center.Z) / 1.5F;
            FrontHouseCamera.Position = center;

            // Constraiyn the camera movement
            float halfWidth = Conversions.MetersToUnits(dimensions.HalfWidth);
            // Both house cameras are clamped to the sheet's half width on X and, on Z, between
            // −length and this value, which subtracts TeeLineToHogLine as well from the overhead
            // distance.
            float hogLine = -Conversions.MetersToUnits(dimensions.Length - dimensions.FootLineToBackLine - dimensions.BackLineToTeeLine - dimensions.TeeLineToHogLine);
            float farHogLine = -Conversions.MetersToUnits(dimensions.Length);
            FrontHouseCamera.Constrain(new Vector2(-halfWidth, halfWidth), new Vector2(farHogLine, hogLine));
            RearHouseCamera.Constrain(new Vector2(-halfWidth, halfWidth), new Vector2(farHogLine, hogLine));
            // Overrides are expected to leave CurrentCamera set, since HandleInput reads it on
            // every update.
            CurrentCamera = RearHouseCamera;
        }

        /// <summary>
        /// Raised when the match starts
        /// </summary>
        private void match_Started(object sender, EventArgs e)
        {
            // Slots are teams times shots per team, e.g. 2 teams × 8 shots = 16; DrawScene writes
            // one slot per physics entry, so the physics list must not be longer.
            int count = ScreenManager.MatchManager.Teams.Count * ScreenManager.MatchManager.NumberOfShotsPerTeam;
            stoneModelTransforms = new Matrix[count];
            stoneModelColors = new Vector3[count];
            // Textures kept from a previous match are disposed before the list is emptied.
            foreach (Texture2D image in endCaptures)
            {
                image.Dispose();
            }
            endCaptures.Clear();

            // From here on Draw renders the full scene.
            HasMatchStarted = true;
        }

        /// <summary>
        /// Raised when the match is shooting
        /// </summary>
        private void match_Shooting(object sender, EventArgs e)
        {
            // Make shot-specific adjustments here
            if (ScreenManager.MatchManager.CurrentPlayerInfo.Type == PlayerType.Local)
            {
                // Only a local shooter sees the sweeping display and gets trigger sweeping, and
                // the pulses are bound to the controlling player's pad only if there is one.
                SweepingComponent.Visible = true;

                if (ControllingPlayer != null)
                {
                    leftTriggerPulse.Enabled = true;
                    leftTriggerPulse.Controller = ControllingPlayer.Value;
                    rightTriggerPulse.Enabled = true;
                    rightTriggerPulse.Controller = ControllingPlayer.Value;
                }
            }
        }

        /// <summary>
        /// Raised when a match stone collides during a shot
        /// </summary>
        private void match_StoneCollision(CollisionEventArgs e)
        {
            // Any collision hides the sweeping display.
            SweepingComponent.Visible = false;

            // A collision involving a stone other than the current one starts a trail for that
            // stone.
            if (!e.Stone.Current)
            {
                ShotTrailComponent.ActivateCollision(GameTime, e.Stone);
            }

            // Repeated reports of the same collision play no sound.
            if (!e.Duplicate)
            {
                // Determine the kind of collision
                if (e.Angle > 0.8F)
                {
                    // An angle above 0.8 plays the hard sound, otherwise the soft one; Energy is
                    // used directly as the volume.
                    stoneHard.Play(e.Energy, 0.0F, 0.0F);
                }
                else
                {
                    stoneSoft.Play(e.Energy, 0.0F, 0.0F);
                }
            }

            // Duplicates still rumble unless VibrateOnDuplicateCollisions has been turned off.
            if (!e.Duplicate || VibrateOnDuplicateCollisions)
            {
                // Rumble goes to the skip of the stone's team and only if that player is local:
                // first 150 with (0, energy), then 250 with (0.8 × energy, 0); energy 0.5 gives
                // (0, 0.5) and (0.4, 0).
                PlayerInfo info = e.Stone.Team.GetSkipInfo();
                if (info.Type == PlayerType.Local)
                {
                    PlayerIndex index = ((LocalPlayerInfo)info).PlayerIndex;

                    ScreenManager.VibrationManager.AddVibration(index, 150, new Vector2(0.0F, e.Energy));
                    ScreenManager.VibrationManager.AddVibration(index, 250, new Vector2(e.Energy * 0.8F, 0.0F));
                }
            }
        }
        
        /// <summary>
        /// Raised when the end is prepared ( a few seconds before it starts )
        /// </summary>
        private void match_EndPrepared(EventArgs<End> e)
        {
            // Start the end
            //
            //  The double check guarantees we don't start
            //  the next end when the previous end summary
            //  is displayed.
            if (e.Target.Number == 1)
            {
                // Don't display the summary screen
                ScreenManager.MatchManager.StartCurrentEnd();
                // End 1 has no earlier end to summarise, so it starts at once and no summary is
                // shown.
                return;
            }

            // End numbers start at 1 and Ends is indexed from 0, so the end just played is Number
            // − 2: preparing end 3 shows Ends[1], which is end 2.
            int index = e.Target.Number - 2;
            endCompleteScreen.End = ScreenManager.MatchManager.Ends[index];
            EndCompleteScreenVisible = true;

            // Display the summary screen
            previousCamera = CurrentCamera;
            // The summary is shown over the overhead view; OnEndSummaryShow sets its depth offset
            // before the screen is added.
            CurrentCamera = OverheadCamera;
            OnEndSummaryShow();
            // The next end is not started here; the summary's timer sets canStartNextEnd and
            // HandleInput starts it.
            ScreenManager.AddScreen(endCompleteScreen, null);
        }

        /// <summary>
        /// Raised when the end is actually starting
        /// </summary>
        private void match_EndStarted(EventArgs<End> e)
        {
            // Hide the physics
            int count = 0;
            // Every stone is moved off to X −500 and stacked 10 apart on the second coordinate
            // from 300, so the third stone goes to (−500, 320).
            foreach (StonePhysics physics in ScreenManager.MatchManager.Physics)
            {
                physics.Position = new Vector2(-500.0F, 10 * count + 300.0F);
                count++;
            }
        }

        /// <summary>
        /// Raised when the end is completed
        /// </summary>
        private void match_EndCompleted(EventArgs<End> e)
        {
            // Presence compares the primary team's score with the highest score among the other
            // teams.
            int scoreDiff = 0;
            Team primaryTeam = null;

            // Get the primary player's team
            foreach (Team team in ScreenManager.MatchManager.Teams)
            {
                // The first team belonging to the primary player is used; without one, presence is
                // left as it was.
                if (team.IsPrimaryPlayer())
                {
                    primaryTeam = team;
                    break;
                }
            }

            // Make sure the team exists
            if (primaryTeam != null)
            {
                // Update presence information
                Result score = ScreenManager.MatchManager.Score;
                // Scores are the match totals from the match manager's Result.
                int primaryScore = score.GetScore(primaryTeam);
                int otherScore = 0;

                foreach (Team team in ScreenManager.MatchManager.Teams)
                {
                    if (team != primaryTeam)
                    {
                        int currentScore = score.GetScore(team);
                        // otherScore starts at 0, so with no other teams the primary team is
                        // compared against zero.
                        if (currentScore > otherScore)
                        {
                            otherScore = currentScore;
                        }
                    }
                }

                // Primary 5 against others 3 and 6 gives 5 − 6 = −1, which sets Losing; equal
                // scores set ScoreIsTied.
                scoreDiff = primaryScore - otherScore;

                if (scoreDiff > 0)
                {
                    ScreenManager.PrimaryPlayer.UpdatePresence(GamerPresenceMode.Winning);
                }
                else if (scoreDiff < 0)
                {
                    ScreenManager.PrimaryPlayer.UpdatePresence(GamerPresenceMode.Losing);
                }
                else
                {
                    ScreenManager.PrimaryPlayer.UpdatePresence(GamerPresenceMode.ScoreIsTied);
                }
            }

            // Trails and the cameras are reset at the end of every end, whether or not captures
            // are on.
            ShotTrailComponent.Reset();

            RearHouseCamera.Reset();
            FrontHouseCamera.Reset();
            OverheadCamera.Reset();

            // The capture is taken after the resets, through EndCaptureCamera, which resets the
            // overhead camera again.
            if (EnableEndCaptures)
            {
                Texture2D image = Capture(EndCaptureCamera);
                endCaptures.Add(image);
            }
        }

        /// <summary>
        /// Raised when the shot has started
        /// </summary>
        private void end_ShotStarted(EventArgs<Shot> e)
        {
            //  Save shot information
            PlayerInfo info = e.Target.Player.Tag as PlayerInfo;
            // The shooter's Tag must hold a PlayerInfo; its Type picks the provider.
            if (info.Type == PlayerType.Local)
            {
                CurrentProvider = localProvider;
                // ControllingPlayer only changes when the stone's team is Active; otherwise the
                // previous ControllingPlayer is kept and must already have a value, because .Value
                // is read on the next line.
                if (e.Target.Stone.Team.Active) // Only update control if it's this user's shot
                {
                    ControllingPlayer = ((LocalPlayerInfo)info).PlayerIndex;
                }
                localProvider.PlayerIndex = ControllingPlayer.Value;

                // Restarting the timer here paces the aim updates from the start of each local
                // shot.
                AimTimer.Reset();
            }
            else
            {
                // A type that is neither AI nor Network leaves the previous provider in place.
                if (info.Type == PlayerType.AI)
                {
                    CurrentProvider = aiProvider;
                    aiProvider.Agent = ((AIPlayerInfo)info).Agent;
                }
                else if (info.Type == PlayerType.Network)
                {
                    CurrentProvider = networkProvider;
                }
            }

            // Show the timeout counter
            if (info.Type != PlayerType.AI)
            {
                // AI shots get no timeout countdown.
                TimeoutCounter.Start(ScreenManager.MatchManager.ShotTimeout);
            }

            // Virtual, so subclasses can change how the chosen provider is switched on.
            EnableCurrentProvider();
        }

        /// <summary>
        /// The shot was skipped due to AFK or no input
        /// </summary>
        private void end_ShotSkipped(EventArgs<Shot> e)
        {
            // Requires a provider to have been chosen by an earlier ShotStarted.
            CurrentProvider.Enabled = false;
            CurrentProvider.Reset();

            // Trigger sweeping stops with the skipped shot.
            leftTriggerPulse.Enabled = false;
            rightTriggerPulse.Enabled = false;
        }

        /// <summary>
        /// Enable the current provider
        /// </summary>
        protected virtual void EnableCurrentProvider()
        {
            // The base only switches the provider on.
            CurrentProvider.Enabled = true;
        }

        /// <summary>
        /// Raised when the end is completed
        /// </summary>
        private void end_ShotCompleted(EventArgs<Shot> e)
        {
            // The stone camera is reset after each shot and the trail stops recording, while the
            // trail lines already drawn stay until the next shot or end.
            SweepingComponent.Visible = false;
            StoneCamera.Reset();
            ShotTrailComponent.Deactivate();

            leftTriggerPulse.Enabled = false;
            rightTriggerPulse.Enabled = false;
        }

        /// <summary>
        /// Used to unload all our loadded content. [Called by base]
        /// </summary>
        public override void UnloadContent()
        {
            // Unload our content
            if (Content != null)
            {
                // Releases everything loaded through the screen's own content manager; the lookup
                // table loaded through the game's manager is not affected.
                Content.Unload();
                Content = null;
            }

            // Dispose our render targets
            if (captureTarget != null && !captureTarget.IsDisposed)
            {
                // The render target is created apart from the content manager, so it is disposed
                // separately.
                captureTarget.Dispose();
                captureTarget = null;
            }

            // Ice, sheet, shadow and outline objects own graphics resources of their own and are
            // disposed one by one.
            if (iceSurface != null)
            {
                iceSurface.Dispose();
                iceSurface = null;
            }

            if (sheetModel != null)
            {
                sheetModel.Dispose();
                sheetModel = null;
            }

            if (stoneShadow != null)
            {
                stoneShadow.Dispose();
                stoneShadow = null;
            }

            if (stoneOutlineCircle != null)
            {
                stoneOutlineCircle.Dispose();
                stoneOutlineCircle = null;
            }

            if (stoneOutlineStar != null)
            {
                stoneOutlineStar.Dispose();
                stoneOutlineStar = null;
            }

            if (stoneOutlineSquare != null)
            {
                stoneOutlineSquare.Dispose();
                stoneOutlineSquare = null;
            }

            if (stoneOutlineTriangle != null)
            {
                stoneOutlineTriangle.Dispose();
                stoneOutlineTriangle = null;
            }
        }

        /// <summary>
        /// Think - update
        /// </summary>
        /// <param name="gameTime">The current game time</param>
        /// <param name="otherScreenHasFocus">If other screen has focus</param>
        /// <param name="coveredByOtherScreen">If covered by another screen</param>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Keep track of the current game time
            GameTime = gameTime;

            // Pulse inputs are updated separately
            leftTriggerPulse.Update(gameTime);
            // Pulse inputs, the sweep timer and clouds advance on every update; the match itself
            // is advanced from HandleInput, not here.
            rightTriggerPulse.Update(gameTime);
            pulseTimer.Update(gameTime);

            // Always update the game scene
            clouds.Update(gameTime);

            // The base update runs after the screen's own timers.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public void PerformNetworkUpdate(GameTime gameTime)
        {
            // Runs HandleInput in network-only mode: no pause button, no local sweeping speed, no
            // camera input, and the provider is updated only if it is the network one.
            HandleInput(gameTime, ScreenManager.InputManager, true);
        }
        
        //      I n p u t
        #region Input

        /// <summary>
        /// Used to process all keyboard and gamepad input [Called by base]
        /// </summary>
        /// <param name="gameTime">The current game time</param>
        /// <param name="input">The input helper class</param>
        public override void HandleInput(GameTime gameTime, InputManager input)
        {
            // Normal input path, with local handling turned on.
            HandleInput(gameTime, input, false);
        }

        /// <summary>
        /// Handle input
        /// </summary>
        protected void HandleInput(GameTime gameTime, InputManager input, bool networkOnly)
        {
            // Without a match manager there is nothing to drive, so even the screen manager signal
            // at the end is skipped.
            if (ScreenManager.MatchManager == null)
            {
                return;
            }

            //  When we get an end Complete, start the end after it
            if (canStartNextEnd)
            {
                // The camera saved in match_EndPrepared comes back only if the overhead view is
                // still active; if the player switched cameras during the summary, that choice is
                // kept.
                if (CurrentCamera == OverheadCamera)
                {
                    CurrentCamera = previousCamera;
                }

                OnEndSummaryHide();

                // The flag is cleared after starting, so each summary starts exactly one end.
                ScreenManager.MatchManager.StartCurrentEnd();
                canStartNextEnd = false;
            }

            bool localOnly = !networkOnly;

            //  Get the player index we'll be using
            PlayerIndex playerIndex = ControllingPlayer ?? ScreenManager.PrimaryPlayer.PlayerIndex;
            // Uses the controlling player, or the primary player when none is set.
            ControllerOptions options = ScreenManager.GetControllerOptions(playerIndex);
            int index = (int)playerIndex;

            KeyboardState keyboardState = input.CurrentKeyboardStates[index];
            GamePadState gamePadState = input.CurrentGamePadStates[index];

            //  Check for a pause
            bool connectionLost = !gamePadState.IsConnected && input.GamePadWasConnected[index];
            // Average of both trigger values, e.g. 0.5 and 0.3 give 0.4; it is applied further
            // down only for the local shooter.
            float sweepingSpeed = (leftTriggerPulse.Value + rightTriggerPulse.Value) / 2.0F;

            PlayerIndex playerIndexPressed;
            // && binds tighter than ||, so a pad that just disconnected pauses even in
            // network-only mode, while the pause button counts only in local mode; processing goes
            // on after pausing.
            if (localOnly && input.IsPause(playerIndex, out playerIndexPressed) || connectionLost)
            {
                // Display the pause screen
                PauseScreen screen = new PauseScreen();
                screen.Title = MatchSettingsText;
                screen.Dismissed += pauseScreenExited;
                ScreenManager.AddScreen(screen, ControllingPlayer);

                ScreenManager.MatchManager.PauseMatch();
                // continue to process the connection
            }

            if (CurrentProvider != null)
            {
                // In local mode any provider is updated; in network-only mode only the network
                // provider is.
                if (!networkOnly || (networkOnly && CurrentProvider == NetworkShotInfoProvider))
                {
                    // Always handle shot input because it can 
                    // be triggered by other non-local players.
                    CurrentProvider.Update(gameTime);
                }

                // Process any possible resets
                if (!ScreenManager.MatchManager.PreventShooting && CurrentProvider.Enabled && CurrentProvider.InputAvailable)
                {
                    // Once shooting is allowed and the enabled provider has input, the countdown
                    // stops, the trail restarts from the current stone, and the input is passed to
                    // Shoot.
                    TimeoutCounter.Stop();

                    ShotTrailComponent.Reset();
                    StonePhysics stone = ScreenManager.MatchManager.CurrentStone;
                    if (stone != null)
                    {
                        ShotTrailComponent.ActivateCurrent(gameTime, stone);
                    }

                    // GetInputAndReset hands over the input and clears the provider for the next
                    // shot.
                    ScreenManager.MatchManager.Shoot(CurrentProvider.GetInputAndReset());
                    CurrentProvider.Enabled = false; // The provider already does this, but the debug shot throws the issue.
                }

                // In local matches the shoulder buttons set the speed on every frame, with left
                // taking priority and Normal when neither is held; other matches send local aim
                // data whenever AimTimer has expired.
                if (ScreenManager.MatchManager.IsLocal)
                {
                    // Certain matches can increase the speed
                    if (gamePadState.IsButtonDown(Buttons.LeftShoulder))
                    {
                        ScreenManager.MatchManager.Speed = MatchSpeed.Faster;
                    }
                    else if (gamePadState.IsButtonDown(Buttons.RightShoulder))
                    {
                        ScreenManager.MatchManager.Speed = MatchSpeed.Slower;
                    }
                    else
                    {
                        ScreenManager.MatchManager.Speed = MatchSpeed.Normal;
                    }
                }
                else
                {
                    AimTimer.Update(gameTime);
                    if (LocalShotInfoProvider.Enabled && AimTimer.HasExpired)
                    {
                        ScreenManager.MatchManager.UpdateAimInformation(LocalShotInfoProvider.AimInformation);
                    }
                }

                // Handle sweeping speed adjustments
                PlayerInfo info = ScreenManager.MatchManager.CurrentPlayerInfo;
                // Sweeping speed is written only in local mode and only from the pad of the local
                // player who is shooting.
                if (localOnly && info.Type == PlayerType.Local && playerIndex == ((LocalPlayerInfo)info).PlayerIndex)
                {
                    ScreenManager.MatchManager.SweepingSpeed = sweepingSpeed;
                }

                // Always update the match
                ScreenManager.MatchManager.Update(gameTime);

                // We don't update the cameras or info providers when we're not in a match        
                if (ScreenManager.MatchManager != null)
                {
                    // Camera input is read only in local mode, but provider, trail and forward
                    // view follow CurrentCamera in both modes.
                    if (localOnly)
                    {
                        UpdateCameras(input, playerIndex, options);
                    }

                    // The provider and the trail always draw from whichever camera is current.
                    CurrentProvider.Camera = CurrentCamera;
                    ShotTrailComponent.Camera = CurrentCamera;
                    ShotTrailComponent.Update(gameTime);

                    // Forward view means the target's Z is not greater than the position's Z,
                    // looking toward negative Z; a target at −100 seen from −80 is forward.
                    SetCameraIsForward(CurrentCamera.Target.Z <= CurrentCamera.Position.Z);
                }
            }

            // Signal the screen manager
            Curling09.ScreenManager.Current.SignalMatchScreenUpdate(this);
        }

        /// <summary>
        /// Update camera positioning
        /// </summary>
        /// <param name="playerIndex">The controlling player</param>
        /// <param name="options">The input options</param>
        protected virtual void UpdateCameras(InputManager input, PlayerIndex playerIndex, ControllerOptions options)
        {
            // Only the given player's keyboard and pad are read.
            int index = (int)playerIndex;
            // Keyboard and gamepad button can be used to switch cameras
            KeyboardState keyboardState = input.CurrentKeyboardStates[index];
            GamePadState gamePadState = input.CurrentGamePadStates[index];
            // While CurlingGame.PreventCameraChange is set, switching is skipped but the active
            // camera still updates.
            if (!CurlingGame.PreventCameraChange)
            {
                // Check for camera changes
                PlayerIndex unused;
                // A released D-pad direction, or Left Shift held with an arrow key, picks a
                // camera; the checks run in order, so a later match in the same frame wins.
                if (input.IsNewButtonUp(Buttons.DPadLeft, playerIndex, out unused) || (keyboardState.IsKeyDown(Keys.LeftShift) && keyboardState.IsKeyDown(Keys.Left)))
                {
                    CurrentCamera = FrontHouseCamera;
                }

                if (input.IsNewButtonUp(Buttons.DPadRight, playerIndex, out unused) || (keyboardState.IsKeyDown(Keys.LeftShift) && keyboardState.IsKeyDown(Keys.Right)))
                {
                    CurrentCamera = RearHouseCamera;
                }

                if (input.IsNewButtonUp(Buttons.DPadUp, playerIndex, out unused) || (keyboardState.IsKeyDown(Keys.LeftShift) && keyboardState.IsKeyDown(Keys.Up)))
                {
                    CurrentCamera = OverheadCamera;
                }

                // Picking the stone camera with the D-pad needs a current stone, but the keyboard
                // shortcut does not.
                if ((ScreenManager.MatchManager.CurrentStone != null && input.IsNewButtonUp(Buttons.DPadDown, playerIndex, out unused)) || (keyboardState.IsKeyDown(Keys.LeftShift) && keyboardState.IsKeyDown(Keys.Down)))
                {
                    CurrentCamera = StoneCamera;
                }
            }

            // Update the camera
            if (FreeCamera == CurrentCamera)
            {
                // Only the active camera is updated; no key in this method selects the free
                // camera.
                FreeCamera.Update(gamePadState);
            }
            else if (OverheadCamera == CurrentCamera)
            {
                OverheadCamera.Update(gamePadState, options);
            }
            else if (RearHouseCamera == CurrentCamera)
            {
                RearHouseCamera.Update(gamePadState, options);
            }
            else if (FrontHouseCamera == CurrentCamera)
            {
                FrontHouseCamera.Update(gamePadState, options);
            }
            else if (StoneCamera == CurrentCamera && ScreenManager.MatchManager.CurrentStone != null)
            {
                // With no current stone the stone camera is left as it is.
                StoneCamera.Update(gamePadState, ScreenManager.MatchManager.CurrentStone.Position3D, options);
            }

            // Clouds are drawn from the camera chosen this frame.
            clouds.Camera = CurrentCamera;
        }

        /// <summary>
        /// Sets if the camera is in forward view. Used for proper control flipping.
        /// Can be overriden for special cases.
        /// </summary>
        /// <param name="isForward">If the camera is in forward view</param>
        protected virtual void SetCameraIsForward(bool isForward)
        {
            // With no provider chosen yet the forward flag is dropped.
            if (CurrentProvider != null)
            {
                CurrentProvider.IsForwardView = isForward;
            }
        }
        #endregion

        //      D r a w   /   R e n d e r
        #region Draw/Render

        /// <summary>
        /// Used to draw our <see cref="MatchScreenBase"/>...
        /// </summary>
        /// <param name="camera">The camera to capture from</param>
        /// <returns>The screen capture</returns>
        public virtual Texture2D Capture(ICameraService camera)
        {
            // Clear the scene
            ScreenManager.GraphicsDevice.Clear(Color.CornflowerBlue);
            // Requires EnableEndCaptures to have been true at LoadContent, since captureTarget and
            // captureData come from there.
            ScreenManager.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            ScreenManager.GraphicsDevice.BlendState = BlendState.Opaque;
            ScreenManager.GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;

            // First, draw the reflection pass
            iceSurface.DrawReflection(camera, reflectionRenderer);

            //  Draw the new scene
            ScreenManager.GraphicsDevice.SetRenderTarget(captureTarget);
            // The same states are applied again after binding the target, so the scene pass starts
            // from the same settings as Draw's main pass.
            ScreenManager.GraphicsDevice.Clear(Color.CornflowerBlue);
            ScreenManager.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            ScreenManager.GraphicsDevice.BlendState = BlendState.Opaque;
            ScreenManager.GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;
            DrawScene(camera);
            // The back buffer is bound again before the pixels are read back.
            ScreenManager.GraphicsDevice.SetRenderTarget(null);

            Texture2D sourceImage = captureTarget;

            // GetData fills the whole array, so its length must equal the target's pixel count;
            // otherwise this throws.
            if (captureData.Length != sourceImage.Width * sourceImage.Height)
            {
                throw new InvalidOperationException("Capture buffer size mismatch");
            }

            sourceImage.GetData<Color>(captureData);
            // The copy is a new texture owned by the caller; the ones in endCaptures are disposed
            // in match_Started.
            Texture2D image = new Texture2D(Game.GraphicsDevice, sourceImage.Width, sourceImage.Height);
            image.SetData<Color>(captureData);
            return image;
        }

        /// <summary>
        /// Used to draw our <see cref="MatchScreenBase"/>...
        /// </summary>
        /// <param name="gameTime">The current game time</param>
        public override void Draw(GameTime gameTime)
        {
            // Stored so that DrawHUD, the trail and the clouds use the time of this draw.
            GameTime = gameTime;

            // Clear the scene
            ScreenManager.GraphicsDevice.Clear(Color.CornflowerBlue);

            // Do nothing if the match has not started
            if (!HasMatchStarted)
            {
                // Until the match starts only the clear runs, so the stone arrays from
                // match_Started exist before DrawScene.
                return;
            }

            // Resetting the device state before the reflection pass keeps state left by other
            // screens or the HUD out of it.
            ScreenManager.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            ScreenManager.GraphicsDevice.BlendState = BlendState.Opaque;

            ScreenManager.GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;

            // First, draw the reflection pass
            iceSurface.DrawReflection(CurrentCamera, reflectionRenderer);

            // A second clear after the reflection pass gives the main scene a fresh colour and
            // depth buffer.
            ScreenManager.GraphicsDevice.Clear(Color.CornflowerBlue);
            ScreenManager.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            ScreenManager.GraphicsDevice.BlendState = BlendState.Opaque;

            ScreenManager.GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;
            
            DrawScene(CurrentCamera);

            // The HUD is drawn with non-premultiplied blending after the 3D scene.
            SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            DrawHUD();
            SpriteBatch.End();
        }

        /// <summary>
        /// Draw the HUD
        /// </summary>
        protected virtual void DrawHUD()
        {
            // Components cover the timeout counter and the sweeping display; only the local and
            // network providers draw HUD data, the AI provider does not.
            DrawComponents(GameTime);

            // The shot info providers can draw HUD-based data
            localProvider.Draw(GameTime);
            networkProvider.Draw(GameTime);
        }

        /// <summary>
        /// Draw on the ice
        /// Could be used to draw particles or footsteps
        /// </summary>
        protected virtual void DrawOnIce(ICameraService theCamera, LightingModel lightingModel)
        {
        }

        private void DrawScene(ICameraService theCamera)
        {
            // The sky is drawn with depth off so it stays behind everything.
            Game.GraphicsDevice.DepthStencilState = DepthStencilState.None;

            //  Draw sky
            skybox.Draw(theCamera.View, theCamera.Projection);

            // Draw animated clouds
            Game.GraphicsDevice.RasterizerState = RasterizerState.CullNone;
            // Clouds are alpha-blended with culling off, then blending switches to
            // non-premultiplied for the ice.
            Game.GraphicsDevice.BlendState = BlendState.AlphaBlend;
            clouds.Draw(GameTime);
            Game.GraphicsDevice.BlendState = BlendState.NonPremultiplied;

            //  Turn on depth buffer for this pass
            Game.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            ScreenManager.GraphicsDevice.BlendState = BlendState.NonPremultiplied;

            // Draw ice
            sheetModel.Draw(theCamera);

            // Draw the reflection quad (if enabled)
            ScreenManager.GraphicsDevice.DepthStencilState = DepthStencilState.None;
            // The reflection quad is drawn with depth off over the sheet model.
            iceSurface.Draw(theCamera);
            ScreenManager.GraphicsDevice.BlendState = BlendState.Opaque;

            // Hook for subclasses, called after the ice and before shadows and outlines.
            DrawOnIce(theCamera, lightingModel);

            // Draw stone shadows
            ScreenManager.GraphicsDevice.BlendState = BlendState.NonPremultiplied;
            Quad quad;

            // Only draw active stones
            bool drawOutline = AllowStoneAssistanceOutline && ScreenManager.VisualAssistance;
            // Outlines, when allowed by the subclass and visual assistance, and shadows are drawn
            // only for stones that are active and not ghosts.
            foreach (StonePhysics physics in ScreenManager.MatchManager.Physics)
            {
                if (physics.Active && !physics.IsGhost)
                {
                    //  Draw outline
                    if (drawOutline)
                    {
                        quad = outlines[physics.Color];
                        quad.Position = physics.Position3D;
                        quad.Draw(theCamera);
                    }
                    //  Draw our shadow
                    stoneShadow.Position = physics.Position3D;
                    stoneShadow.Draw(theCamera);
                }
            }
            // Blending goes back to opaque for terrain, trees and stones.
            ScreenManager.GraphicsDevice.BlendState = BlendState.Opaque;

            //  Turn on depth buffer again and draw the terrain & trees
            ScreenManager.GraphicsDevice.SamplerStates[0] = SamplerState.LinearClamp;

            // Draw the shot trail component
            ShotTrailComponent.Draw(GameTime);

            // Depth testing is turned back on for terrain, trees and stones.
            ScreenManager.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            {
                //  Add translation to move it beyond saskatoon
                Matrix translation = Matrix.CreateTranslation(270.0F, 149.5F, -370.0F);
                // The terrain is offset by a fixed (270, 149.5, −370); DrawReflection uses the
                // same offset so the reflection lines up.
                foreach (ModelMesh mesh in terrain.Meshes)
                {
                    foreach (Effect effect in mesh.Effects)
                    {
                        effect.Parameters["World"].SetValue(terrainBoneTransforms[mesh.ParentBone.Index] * translation);
                        effect.Parameters["View"].SetValue(theCamera.View);
                        effect.Parameters["Projection"].SetValue(theCamera.Projection);
                        effect.Parameters["EyePosition"].SetValue(theCamera.Position);
                        ApplyTerrainLighting(effect);
                    }
                    mesh.Draw();
                }

                // Trees and grass are drawn without culling, then counter-clockwise culling is
                // restored for the stones.
                ScreenManager.GraphicsDevice.RasterizerState = RasterizerState.CullNone;

                // Draw trees
                treeA.DrawInstances(theCamera, lightingModel);
                treeB.DrawInstances(theCamera, lightingModel);
                treeC.DrawInstances(theCamera, lightingModel);
                treeD.DrawInstances(theCamera, lightingModel);

                // Grass
                grassA.DrawInstances(theCamera, lightingModel);

                ScreenManager.GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;

                // Grab all the physics items and draw them
                Matrix stoneRotation;
                Matrix stoneTranslation;
                Matrix stoneWorld;
                // Every physics entry gets a slot, active or not, including stones moved off the
                // sheet by match_EndStarted.
                int count = 0;
                foreach (StonePhysics physics in ScreenManager.MatchManager.Physics)
                {
                    Matrix.CreateRotationY(physics.Rotation, out stoneRotation);
                    stoneTranslation = Matrix.CreateTranslation(physics.Position3D);
                    // Rotation times translation turns each stone about its own centre before
                    // moving it into place.
                    Matrix.Multiply(ref stoneRotation, ref stoneTranslation, out stoneWorld);
                    stoneModelTransforms[count] = stoneWorld;
                    stoneModelColors[count] = physics.Color.ToVector3();
                    count++;
                }

                //  Draw our stones
                stoneModel.DrawInstances(stoneModelTransforms, stoneModelColors, theCamera, lightingModel);

            }
        }

        /// <summary>
        /// Draw reflection
        /// </summary>
        private void DrawReflection(ICameraService theCamera)
        {
            //  Add translation to move it beyond saskatoon
            Matrix translation = Matrix.CreateTranslation(270.0F, 149.5F, -370.0F);
            // Same terrain setup as DrawScene, but with no sky, clouds, ice, shadows or grass.
            foreach (ModelMesh mesh in terrain.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    effect.Parameters["World"].SetValue(terrainBoneTransforms[mesh.ParentBone.Index] * translation);
                    effect.Parameters["View"].SetValue(theCamera.View);
                    effect.Parameters["Projection"].SetValue(theCamera.Projection);
                    effect.Parameters["EyePosition"].SetValue(theCamera.Position);
                    ApplyTerrainLighting(effect);
                }
                mesh.Draw();
            }

            // Trees use FirstPassOnly just for the reflection and are switched back afterwards, so
            // DrawScene always gets the full tree draw.
            treeA.FirstPassOnly = true;
            treeB.FirstPassOnly = true;
            treeC.FirstPassOnly = true;
            treeD.FirstPassOnly = true;

            // Draw trees
            treeA.DrawInstances(theCamera, lightingModel);
            treeB.DrawInstances(theCamera, lightingModel);
            treeC.DrawInstances(theCamera, lightingModel);
            treeD.DrawInstances(theCamera, lightingModel);

            treeA.FirstPassOnly = false;
            treeB.FirstPassOnly = false;
            treeC.FirstPassOnly = false;
            treeD.FirstPassOnly = false;

            // Grab all the physics items and draw them
            Matrix stoneRotation;
            Matrix stoneTranslation;
            Matrix stoneWorld;
            int count = 0;
            // The stone arrays are refilled here as well, from the same physics list.
            foreach (StonePhysics physics in ScreenManager.MatchManager.Physics)
            {
                Matrix.CreateRotationY(physics.Rotation, out stoneRotation);
                stoneTranslation = Matrix.CreateTranslation(physics.Position3D);
                Matrix.Multiply(ref stoneRotation, ref stoneTranslation, out stoneWorld);
                stoneModelTransforms[count] = stoneWorld;
                stoneModelColors[count] = physics.Color.ToVector3();
                count++;
            }

            //  Draw our stones
            stoneModel.DrawInstances(stoneModelTransforms, stoneModelColors, theCamera, lightingModel);

            // Draw the visual aids
            if (LocalShotInfoProvider.Enabled)
            {
                // The aids are drawn into the reflection by lending the provider the reflection
                // camera, then restoring its own camera.
                ICameraService previous = LocalShotInfoProvider.Camera;
                LocalShotInfoProvider.Camera = theCamera;
                LocalShotInfoProvider.Draw(GameTime, true);
                LocalShotInfoProvider.Camera = previous;
            }

            if (NetworkShotInfoProvider.Enabled)
            {
                // The network provider's aids are mirrored the same way.
                ICameraService previous = NetworkShotInfoProvider.Camera;
                NetworkShotInfoProvider.Camera = theCamera;
                NetworkShotInfoProvider.Draw(GameTime, true);
                NetworkShotInfoProvider.Camera = previous;
            }
        }

        /// <summary>
        /// Used when EndCompleteScreen is about to appear
        /// </summary>
        protected virtual void OnEndSummaryShow()
        {
            // Raises the overhead camera's depth offset to 20 while the summary is shown.
            OverheadCamera.DepthOffset = 20.0F;
        }

        /// <summary>
        /// Used when EndCompleteScreen is about to dissapear
        /// </summary>
        protected virtual void OnEndSummaryHide()
        {
            // Puts the offset back to 0 when HandleInput starts the next end.
            OverheadCamera.DepthOffset = 0.0F;
        }

        #region Helper methods

        private void ApplyTerrainLighting(Effect effect)
        {
            // Terrain effects only get this field, which defaults to (0.12, 0.13, 0.15, 1) and is
            // separate from lightingModel's ambient.
            effect.Parameters["AmbientColor"].SetValue(ambientColor);
        }

        #endregion      // End Helper Methods

        #endregion      // End Draw/Render

        #endregion      // End Methods
    }
}
