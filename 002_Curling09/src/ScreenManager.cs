/*
 * Runs the game's stack of screens and the services they share: input, timers, transitions, audio,
 * vibration, awards and the current match and network session. Each frame, Update ticks those
 * services first and then walks the screens from top to bottom, while Draw paints them from bottom
 * to top. Only the topmost visible screen that accepts input gets it. The primary player's profile
 * is loaded from and saved to a storage container as XML files, each step led through a
 * device-picker screen. Match lifetime runs ApplyMatchManager, then RequestStart, then
 * game_Loaded, and ends in DisposeMatch, which records stats, tears down the match and session,
 * and reloads the main screen with a save at the end.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using FarseerGames.FarseerPhysics;
using dadooGames;
using dadooGames.Awards;
using dadooGames.UI;
using Curling09.AI;
using Curling09.Data;

namespace Curling09
{
	public sealed class ScreenManager : DrawableGameComponent
	{
		// Static members
		//======================================================================
		//======================================================================

		private const String STORAGECONTAINER_NAME = "Curling 2010 Stats";

		/// <summary>
		/// Each serializer is built once and shared by every load and save, since building an
		/// XmlSerializer is costly.
		/// </summary>
		private static readonly System.Xml.Serialization.XmlSerializer MatchEventCountSerializer = new
			System.Xml.Serialization.XmlSerializer(typeof(MatchEventCount));
		private static readonly System.Xml.Serialization.XmlSerializer PlayerAwardsSerializer = new
			System.Xml.Serialization.XmlSerializer(typeof(dadooGames.Awards.PlayerAwards));
		private static readonly System.Xml.Serialization.XmlSerializer OptionsSerializer = new
			System.Xml.Serialization.XmlSerializer(typeof(Options));
		private static readonly System.Xml.Serialization.XmlSerializer StatsSerializer = new
			System.Xml.Serialization.XmlSerializer(typeof(GameStats));
		private static readonly System.Xml.Serialization.XmlSerializer MatchSettingsSerializer = new
			System.Xml.Serialization.XmlSerializer(typeof(MatchSettings));

		/// <summary>
		/// Loaded through Game.Content in LoadContent, so later loads of these names from the same
		/// content manager get the cached asset without a delay.
		/// </summary>
		private static string[] PreloadTextures = {
			"blank",
			"button-A", "button-B", "button-X", "button-Y", "button-start", "button-back",
			"corner-10x10", "corner-15x15",
			"spinner",
			"button-dpad-right", "button-dpad-left",
			"controls", "controls-left",
			"medals", "unlocked-awards", "locked-awards"
		};

		/// <summary>
		/// Set by the constructor, so it refers to the most recently constructed manager.
		/// </summary>
		public static ScreenManager Current { get; private set; }


		// Instance members
		//======================================================================
		//======================================================================

		public InputManager InputManager { get; private set; }
		public MatchManagerBase MatchManager { get; private set; }
		public AudioManager AudioManager { get; private set; }
		public dadooGames.VibrationManager VibrationManager { get; private set; }
		public dadooGames.Awards.AwardManager AwardManager { get; private set; }
		public StorageDevice StorageDevice { get; internal set; }

		public NetworkSession NetworkSession { get { return this.networkSession; } }
		public Boolean VisualAssistance
		{
			// False when there is no primary player or the option was never set.
			get { return (this.PrimaryPlayer != null) ? this.PrimaryPlayer.Options.VisualAssistance.GetValueOrDefault() : false; }
		}

		public PrimaryPlayer PrimaryPlayer
		{
			get { return this.primaryPlayer; }
			// Saving is enabled only if a connected device is already known. When the new player
			// has no Gamer yet, no load starts here, so callers that assign Gamer afterwards must
			// call LoadPrimaryPlayer themselves.
			set
			{
				this.primaryPlayer = value;
				if (this.primaryPlayer != null)
				{
					this.primaryPlayer.EnableSaving = (StorageDevice != null) && StorageDevice.IsConnected;
					if (this.primaryPlayer.Gamer != null)
					{
						this.AwardManager.Enabled = !Guide.IsTrialMode;
						this.LoadPrimaryPlayer();
					}
					if (this.primaryPlayer.Options != null)
					{
						this.primaryPlayer.Options.SoundEffectVolumeChanged += new EventHandler(options_SoundEffectVolumeChanged);
						this.primaryPlayer.Options.MusicVolumeChanged += new EventHandler(options_MusicVolumeChanged);
					}
				}
			}
		}
		private PlayerIndex? PrimaryPlayerIndex
		{
			// Null when there is no primary player, so screens added with it have no controlling
			// player.
			get { return (this.PrimaryPlayer != null) ? (PlayerIndex?)this.PrimaryPlayer.PlayerIndex : null; }
		}

		public SpriteBatch SpriteBatch { get; private set; }
		public SpriteFont DefaultFont { get; private set; }
		public Texture2D Blank { get; private set; }

		public TimerManager TimerManager { get; private set; }
		public TransitionManager TransitionManager { get; private set; }

		/// <summary>
		/// Ordered bottom to top: the last entry is the topmost screen, which Update visits first
		/// and Draw paints last.
		/// </summary>
		private List<GameScreen> screens;
		/// <summary>
		/// A per-frame copy of screens, so screens can be added or removed during their own Update.
		/// RemoveScreen also drops a screen from here, so a screen removed mid-frame is not
		/// updated.
		/// </summary>
		private List<GameScreen> screensToUpdate;
		/// <summary>
		/// Created in LoadContent and reset and reloaded by DisposeMatch after each match.
		/// </summary>
		private MainScreen main;
		/// <summary>
		/// The match screen built by RequestStart, whose EndCaptures decide whether a results
		/// screen follows the match.
		/// </summary>
		private MatchScreenBase game;
		private bool isInitialized;
		/// <summary>
		/// Raised by every add or remove, and cleared once Update copies the notification position
		/// of the topmost visible non-popup screen.
		/// </summary>
		private bool updateNotificationPosition;
		private NetworkSession networkSession;
		private Rectangle fullScreen;
		/// <summary>
		/// Cleared at the start of each Update and set by SignalMatchScreenUpdate when a match
		/// screen updates in that frame.
		/// </summary>
		private bool hasMatchScreenUpdated;
		private SongProvider songProvider;
		/// <summary>
		/// Trial state seen by the previous Update. It starts false, so a game that starts in full
		/// mode never raises GamePurchased.
		/// </summary>
		private Boolean wasTrialMode;

		private MatchScreenBase lastMatchScreen;

		/// <summary>
		/// Set when the match starts and when it completes. DisposeMatch takes their difference as
		/// minutes played.
		/// </summary>
		private DateTime? timeMatchStarted;
		private DateTime? timeMatchCompleted;

		public GameScreen[] Screens { get { return screens.ToArray(); } }
		public int ScreenCount { get { return screens.Count; } }

		private event EventHandler gamePurchased;
		public event EventHandler GamePurchased
		{
			add { this.gamePurchased += value; }
			remove { this.gamePurchased -= value; }
		}

		private PrimaryPlayer primaryPlayer;

		/// <summary>
		/// One slot per PlayerIndex value (One to Four), filled lazily by GetControllerOptions.
		/// </summary>
		private ControllerOptions[] controllerOptions;
		private AwardComponent awardComponent;
		/// <summary>
		/// The screen that most recently got HandleInput. MatchCompleted checks it to avoid
		/// stacking a second results screen.
		/// </summary>
		private GameScreen inputScreen;

		public ScreenManager(Game game)
			: base(game)
		{
			// Assigned before anything else, so code reached from the rest of the constructor
			// already sees this instance.
			ScreenManager.Current = this;

			this.screens = new List<GameScreen>();
			this.screensToUpdate = new List<GameScreen>();

			this.InputManager = new InputManager();
			this.TimerManager = new TimerManager();
			this.TransitionManager = new TransitionManager();
			this.VibrationManager = new VibrationManager();
			this.AwardManager = new CurlingAwardManager();
			this.AwardManager.Enabled = !Guide.IsTrialMode;
			this.AwardManager.Unlocked += new AwardUnlockedEventHandler(AwardManager_Unlocked);
			this.AwardManager.ProgressIncrement += new AwardProgressIncrementEventHandler(AwardManager_ProgressIncrement);
			this.AwardManager.ProgressUpdate += new AwardProgressUpdateHandler(AwardManager_ProgressUpdate);

			this.awardComponent = new AwardComponent(this.Game);
			this.awardComponent.AwardManager = this.AwardManager;
			this.awardComponent.TransitionManager = this.TransitionManager;
			this.awardComponent.TimerManager = this.TimerManager;
			// Order 1000 makes the award pop-up update and draw after lower-ordered components. It
			// is added to Game.Components only in LoadContent.
			this.awardComponent.UpdateOrder = 1000;
			this.awardComponent.DrawOrder = 1000;

			this.songProvider = new SongProvider();
			this.AudioManager = new AudioManager(this.Game);
			this.AudioManager.TransitionManager = this.TransitionManager;
			this.AudioManager.SongProvider = this.songProvider;
			this.AudioManager.SongChanged += new EventHandler(AudioManager_SongChanged);

			Microsoft.Xna.Framework.GamerServices.SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(SignedInGamer_SignedOut);
			Microsoft.Xna.Framework.GamerServices.SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(SignedInGamer_SignedIn);

			//Ensure that this gets called.
			this.ChangeMusicVolume(CurlingGame.DEFAULT_VOLUME);
			this.ChangeSoundEffectVolume(CurlingGame.DEFAULT_VOLUME);

			this.controllerOptions = new ControllerOptions[4];
		}

		void AudioManager_SongChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// For the primary player's controller, returns the options stored in its profile; other
		/// controllers get a cached object. When none exists, a new one is seeded from the
		/// signed-in gamer's defaults and cached, so repeated calls return the same object. For
		/// example, an unsigned pad Two gets an empty ControllerOptions in slot 1.
		/// </summary>
		public ControllerOptions GetControllerOptions(PlayerIndex playerIndex)
		{
			ControllerOptions copts = null;
			if (this.PrimaryPlayerIndex.HasValue && this.PrimaryPlayerIndex.Value == playerIndex)
				copts = this.PrimaryPlayer.Options.Controller;
			else
				copts = this.controllerOptions[(int)playerIndex];

			if (copts == null)
			{
				copts = new ControllerOptions();

				SignedInGamer gamer = Gamer.SignedInGamers[playerIndex];
				if (gamer != null)
				{
					copts.InvertYAxis = gamer.GameDefaults.InvertYAxis;
					copts.MoveWithRightThumbStick = gamer.GameDefaults.MoveWithRightThumbStick;
				}
				this.controllerOptions[(int)playerIndex] = copts;
			}

			return copts;
		}

		/// <summary>
		/// Marking LastChanged makes the next SavePrimaryPlayer write every file instead of only
		/// stats.xml.
		/// </summary>
		void AwardManager_Unlocked(dadooGames.Awards.Award award)
		{
			this.PrimaryPlayer.LastChanged = DateTime.Now;
		}

		void AwardManager_ProgressIncrement(dadooGames.Awards.Award award, Int32 progress)
		{
			this.PrimaryPlayer.LastChanged = DateTime.Now;
		}

		void AwardManager_ProgressUpdate(dadooGames.Awards.Award award)
		{
			this.PrimaryPlayer.LastChanged = DateTime.Now;
		}

		/// <summary>
		/// Reacts only when the gamer signing in uses the primary player's controller. The player
		/// is replaced before Gamer is set, so the setter starts no load, and LoadPrimaryPlayer is
		/// called explicitly after the match is torn down.
		/// </summary>
		void SignedInGamer_SignedIn(object sender, SignedInEventArgs e)
		{
			if (this.PrimaryPlayer != null && e.Gamer.PlayerIndex == this.PrimaryPlayer.PlayerIndex)
			{
				this.PrimaryPlayer = new PrimaryPlayer();
				this.PrimaryPlayer.PlayerIndex = e.Gamer.PlayerIndex;
				this.PrimaryPlayer.Gamer = e.Gamer;

				this.DisposeMatch(this.PrimaryPlayer.PlayerIndex);

				this.AwardManager.Enabled = !Guide.IsTrialMode;
				this.LoadPrimaryPlayer();
			}
		}

		void SignedInGamer_SignedOut(object sender, SignedOutEventArgs e)
		{
			// The primary player is cleared first, so DisposeMatch records no stats, gives the
			// main screen no controlling player, and has no one to save for.
			if (this.PrimaryPlayer != null && e.Gamer.PlayerIndex == this.PrimaryPlayer.PlayerIndex)
			{
				this.PrimaryPlayer = null;

				this.DisposeMatch(null);

				this.AwardManager.Enabled = false;
			}
		}

		/// <summary>
		/// Runs after the profile files are read. It applies the stored volumes and fills only
		/// those controller and skill options that are still unset, so earlier choices are kept.
		/// </summary>
		private void OnPrimaryPlayerLoaded()
		{
			Options opts = this.PrimaryPlayer.Options;
			opts.SoundEffectVolumeChanged += new EventHandler(options_SoundEffectVolumeChanged);
			opts.MusicVolumeChanged += new EventHandler(options_MusicVolumeChanged);

			if (opts.SoundEffectVolume.HasValue)
				this.ChangeSoundEffectVolume(opts.SoundEffectVolume.Value);
			if (opts.MusicVolume.HasValue)
				this.ChangeMusicVolume(opts.MusicVolume.Value);

			if (this.PrimaryPlayer.Gamer != null)
			{
				if (!opts.Controller.InvertYAxis.HasValue)
					opts.Controller.InvertYAxis = this.PrimaryPlayer.Gamer.GameDefaults.InvertYAxis;
				if (!opts.Controller.MoveWithRightThumbStick.HasValue)
					opts.Controller.MoveWithRightThumbStick = this.PrimaryPlayer.Gamer.GameDefaults.MoveWithRightThumbStick;
				// Only when no skill level was saved, so a level the player picked earlier
				// survives.
				if (!opts.DefaultSkillLevel.HasValue)
				{
					// Easy maps to Novice and Normal to Intermediate; any other difficulty leaves
					// the skill level unset.
					switch (this.PrimaryPlayer.Gamer.GameDefaults.GameDifficulty)
					{
						case GameDifficulty.Easy:
							opts.DefaultSkillLevel = SkillLevel.Novice;
							break;
						case GameDifficulty.Normal:
							opts.DefaultSkillLevel = SkillLevel.Intermediate;
							break;
						case GameDifficulty.Hard:
							opts.DefaultSkillLevel = SkillLevel.Expert;
							break;
					}
				}

				// A missing DisableVibration value counts as false, so vibration stays on.
				this.VibrationManager.SetDisabled(
					this.PrimaryPlayer.PlayerIndex,
					opts.Controller.DisableVibration.GetValueOrDefault());
			}
		}

		void options_SoundEffectVolumeChanged(object sender, EventArgs e)
		{
			// The sender is the Options object whose volume changed.
			Options opts = sender as Options;

			if (opts.SoundEffectVolume.HasValue)
				this.ChangeSoundEffectVolume(opts.SoundEffectVolume.Value);
		}

		private void ChangeSoundEffectVolume(float volume)
		{
			SoundEffect.MasterVolume = volume;
		}

		void options_MusicVolumeChanged(object sender, EventArgs e)
		{
			Options opts = sender as Options;

			if (opts.MusicVolume.HasValue)
				this.ChangeMusicVolume(opts.MusicVolume.Value);
		}

		private void ChangeMusicVolume(float volume)
		{
			MediaPlayer.Volume = volume;
			if (this.AudioManager != null)
				this.AudioManager.MusicVolume = volume;
		}

		/// <summary>
		/// Default players never touch storage. For others, the device picker is shown and the
		/// actual loading happens in its DeviceSelected handler.
		/// </summary>
		public void LoadPrimaryPlayer()
		{
			if (this.PrimaryPlayer != null && !this.PrimaryPlayer.IsDefault)
			{
				StorageDeviceScreen sds = new StorageDeviceScreen();
				sds.Cancelled += new EventHandler<EventArgs>(StorageDeviceScreen_LoadCancelled);
				sds.DeviceSelected += new EventHandler<EventArgs>(StorageDeviceScreen_LoadDeviceSelected);

				this.AddScreen(sds, this.PrimaryPlayerIndex);
			}
		}

		/// <summary>
		/// Each file is optional: a missing file leaves the matching profile value as it was. If
		/// any step throws, the remaining files, OnPrimaryPlayerLoaded and the flag changes after
		/// the container are all skipped.
		/// </summary>
		void StorageDeviceScreen_LoadDeviceSelected(object src, EventArgs e)
		{
			StorageDeviceScreen sds = src as StorageDeviceScreen;
			this.StorageDevice = sds.Device;

			try
			{
				using (StorageContainer container = StorageDevice.OpenContainer(STORAGECONTAINER_NAME))
				{
					String path = System.IO.Path.Combine(container.Path, "medals.xml");
					if (File.Exists(path))
					{
						FileStream stream = File.OpenRead(path);
						this.PrimaryPlayer.MatchEvents = (MatchEventCount)MatchEventCountSerializer.Deserialize(stream);
						stream.Close();
					}

					path = System.IO.Path.Combine(container.Path, "awards.xml");
					if (File.Exists(path))
					{
						FileStream stream = File.OpenRead(path);
						this.PrimaryPlayer.Awards = (dadooGames.Awards.PlayerAwards)PlayerAwardsSerializer.Deserialize(stream);
						stream.Close();
					}

					path = System.IO.Path.Combine(container.Path, "options.xml");
					if (File.Exists(path))
					{
						FileStream stream = File.OpenRead(path);
						this.PrimaryPlayer.Options = (Options)OptionsSerializer.Deserialize(stream);
						stream.Close();
					}

					path = System.IO.Path.Combine(container.Path, "stats.xml");
					if (File.Exists(path))
					{
						FileStream stream = File.OpenRead(path);
						this.PrimaryPlayer.Stats = (GameStats)StatsSerializer.Deserialize(stream);
						stream.Close();
					}

					path = System.IO.Path.Combine(container.Path, "lastsettings.xml");
					if (File.Exists(path))
					{
						FileStream stream = File.OpenRead(path);
						this.PrimaryPlayer.LastMatchSettings = (MatchSettings)MatchSettingsSerializer.Deserialize(stream);
						stream.Close();
					}

					this.OnPrimaryPlayerLoaded();
				}

				// After a full load nothing is unsaved yet, so LastChanged is cleared and the next
				// save writes only stats.xml unless something changes first.
				this.PrimaryPlayer.EnableSaving = true;
				this.PrimaryPlayer.LastChanged = null;
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// The warning text differs in trial mode. The cancel choice reopens the picker with the
		/// same handlers, so this loop repeats until a device is chosen or the warning is accepted.
		/// </summary>
		private void StorageDeviceScreen_LoadCancelled(object src, EventArgs e)
		{
			String contents =
				(Guide.IsTrialMode)
				? Resources.NoStorageDeviceLoadWarningTrial
				: Resources.NoStorageDeviceLoadWarning;

			ConfirmScreen cs = new ConfirmScreen(contents);
			cs.AcceptText = Resources.NoStorageDevice_Accept;
			cs.CancelText = Resources.NoStorageDevice_Cancel;
			cs.Cancelled += new EventHandler<EventArgs>(
				delegate(Object sender, EventArgs args)
				{
					StorageDeviceScreen newSds = new StorageDeviceScreen();
					newSds.Cancelled += new EventHandler<EventArgs>(StorageDeviceScreen_LoadCancelled);
					newSds.DeviceSelected += new EventHandler<EventArgs>(StorageDeviceScreen_LoadDeviceSelected);

					this.AddScreen(newSds, this.PrimaryPlayerIndex);
				});
			this.AddScreen(cs, this.PrimaryPlayerIndex);
		}

		public void SavePrimaryPlayer()
		{
			// Nothing is saved in trial mode, for a default player, or after the player declined
			// storage. The mode follows LastChanged: set means All, null means StatsOnly. For
			// example, a finished match with no award or profile change writes just stats.xml.
			if (!Guide.IsTrialMode && this.PrimaryPlayer != null && !this.PrimaryPlayer.IsDefault && this.PrimaryPlayer.EnableSaving)
			{
				StorageDeviceScreen sds = new StorageDeviceScreen();
				sds.Mode =
					(this.PrimaryPlayer.LastChanged.HasValue)
					? StorageDeviceScreen.OperationMode.All
					: StorageDeviceScreen.OperationMode.StatsOnly;
				sds.Cancelled += new EventHandler<EventArgs>(StorageDeviceScreen_SaveCancelled);
				sds.InsufficientSpace += new EventHandler<EventArgs>(StorageDeviceScreen_SaveInsufficientSpace);
				sds.DeviceSelected += new EventHandler<EventArgs>(StorageDeviceScreen_SaveDeviceSelected);

				this.AddScreen(sds, this.PrimaryPlayerIndex);
			}
		}

		void StorageDeviceScreen_SaveDeviceSelected(object src, EventArgs e)
		{
			StorageDeviceScreen sds = src as StorageDeviceScreen;
			// Anything other than StatsOnly rewrites all five files.
			Boolean all = (sds.Mode != StorageDeviceScreen.OperationMode.StatsOnly);
			this.StorageDevice = sds.Device;

			try
			{
				using (StorageContainer container = StorageDevice.OpenContainer(STORAGECONTAINER_NAME))
				{
					FileStream stream;
					if (all)
					{
						// File.Create truncates any existing file, so each save replaces the
						// previous copy.
						stream = File.Create(System.IO.Path.Combine(container.Path, "medals.xml"));
						MatchEventCountSerializer.Serialize(stream, this.PrimaryPlayer.MatchEvents);
						stream.Close();

						stream = File.Create(System.IO.Path.Combine(container.Path, "awards.xml"));
						PlayerAwardsSerializer.Serialize(stream, this.PrimaryPlayer.Awards);
						stream.Close();

						stream = File.Create(System.IO.Path.Combine(container.Path, "options.xml"));
						OptionsSerializer.Serialize(stream, this.PrimaryPlayer.Options);
						stream.Close();

						stream = File.Create(System.IO.Path.Combine(container.Path, "lastsettings.xml"));
						MatchSettingsSerializer.Serialize(stream, this.PrimaryPlayer.LastMatchSettings);
						stream.Close();
					}

					stream = File.Create(System.IO.Path.Combine(container.Path, "stats.xml"));
					StatsSerializer.Serialize(stream, this.PrimaryPlayer.Stats);
					stream.Close();
				}

				//Really, this should have happened already because the save has to occur
				//before this, but just in case we forget or don't end up doing it.
				this.PrimaryPlayer.EnableSaving = true;
				this.PrimaryPlayer.LastChanged = null;
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// The retry keeps the original screen's Mode, so it writes the same set of files.
		/// </summary>
		void StorageDeviceScreen_SaveCancelled(object src, EventArgs e)
		{
			String contents =
				(Guide.IsTrialMode)
				? Resources.NoStorageDeviceSaveWarningTrial
				: Resources.NoStorageDeviceSaveWarning;

			ConfirmScreen cs = new ConfirmScreen(contents);
			cs.AcceptText = Resources.NoStorageDevice_Accept;
			cs.CancelText = Resources.NoStorageDevice_Cancel;
			cs.Cancelled += new EventHandler<EventArgs>(
				delegate(Object sender, EventArgs args)
				{
					StorageDeviceScreen newSds = new StorageDeviceScreen();
					newSds.Mode = (src as StorageDeviceScreen).Mode;
					newSds.Cancelled += new EventHandler<EventArgs>(StorageDeviceScreen_SaveCancelled);
					newSds.InsufficientSpace += new EventHandler<EventArgs>(StorageDeviceScreen_SaveInsufficientSpace);
					newSds.DeviceSelected += new EventHandler<EventArgs>(StorageDeviceScreen_SaveDeviceSelected);

					this.AddScreen(newSds, this.PrimaryPlayerIndex);
				});
			cs.Accepted += new EventHandler<EventArgs>(
				delegate(Object sender, EventArgs args)
				{
					// Accepting turns saving off, so later SavePrimaryPlayer calls do nothing
					// until a successful load or a new PrimaryPlayer assignment sets it again.
					this.PrimaryPlayer.EnableSaving = false;
				});
			this.AddScreen(cs, this.PrimaryPlayerIndex);
		}

		void StorageDeviceScreen_SaveInsufficientSpace(object src, EventArgs e)
		{
		}

		public override void Initialize()
		{
			// base.Initialize runs LoadContent before the flag is set, so screens added during
			// LoadContent are loaded once by its own loop and not again by AddScreen.
			base.Initialize();
			this.isInitialized = true;
		}

		public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer)
		{
			// A picker starts with the device already chosen, if any, so a known device can be
			// reused.
			if (screen is StorageDeviceScreen)
				(screen as StorageDeviceScreen).Device = this.StorageDevice;

			screen.ControllingPlayer = controllingPlayer;
			screen.ScreenManager = this;
			screen.IsExiting = false;

			// If we have a graphics device, tell the screen to load content.
			if (isInitialized)
			{
				screen.LoadContent();
			}
			this.updateNotificationPosition = true;
			// Appended at the end of the list, so the new screen becomes the topmost.
			screens.Add(screen);
		}

		public void RemoveScreen(GameScreen screen)
		{
			// If we have a graphics device, tell the screen to unload content.
			if (isInitialized)
			{
				screen.UnloadContent();
			}
			this.updateNotificationPosition = true;
			screens.Remove(screen);
			screensToUpdate.Remove(screen);

			// Called last, after the screen is out of both lists.
			screen.OnRemoving();
		}

		protected override void LoadContent()
		{
			this.AudioManager.Initialize();
			// The songs load on their own thread, so they get a content manager of their own: a
			// ContentManager is not safe to share between threads.
			this.songProvider.Content = new Microsoft.Xna.Framework.Content.ContentManager(this.Game.Services, this.Game.Content.RootDirectory);
			this.songProvider.Initialize();

			LoadingScreen.InitialLoad += new EventHandler(LoadingScreen_InitialLoad);

			SpriteBatch = new SpriteBatch(this.GraphicsDevice);

			// Covers the whole viewport, and DrawTransition fills it.
			fullScreen = new Rectangle();
			fullScreen.X = 0;
			fullScreen.Y = 0;
			fullScreen.Width = GraphicsDevice.Viewport.Width;
			fullScreen.Height = GraphicsDevice.Viewport.Height;

			DefaultFont = this.Game.Content.Load<SpriteFont>("Fonts/default");
			Blank = this.Game.Content.Load<Texture2D>("blank");

			foreach (String texture in ScreenManager.PreloadTextures)
				this.Game.Content.Load<Texture2D>(texture);

			//Make some stuff load up front to reduce the delay
			//at some points in the game.
			Curling09.PreLoad.Perform();
			FarseerGames.FarseerPhysics.PreLoad.Perform();

			Rectangle safe = GraphicsDevice.Viewport.TitleSafeArea;
			this.awardComponent.Font = this.DefaultFont;
			// Bottom-left of the title-safe area, raised by 64 pixels.
			this.awardComponent.Position = new Vector2(
				safe.X,
				safe.Bottom - 64);
			this.awardComponent.ProgressSound = this.Game.Content.Load<SoundEffect>("Sounds/award-progress");
			this.awardComponent.UnlockSound = this.Game.Content.Load<SoundEffect>("Sounds/award");
			this.Game.Components.Add(this.awardComponent);

			this.main = new MainScreen();
			IntroScreen intro = new IntroScreen();
			// Leaving the intro starts the load of the main screen.
			intro.Removing +=
				delegate(object src, EventArgs e)
				{
					LoadingScreen.Load(true, null, this.main);
				};
			this.AddScreen(intro, null);

			foreach (GameScreen screen in this.screens)
			{
				screen.LoadContent();
			}
		}

		void LoadingScreen_InitialLoad(object sender, System.EventArgs e)
		{
			//Preload necessary assets
			this.Game.Content.Load<Curling09.AI.ShotInfoTable>("AI/lookuptable");
			// Loads the tutorial slides slide1 through slide8.
			for (int loop = 1; loop < 9; loop++)
				this.Game.Content.Load<Texture2D>("Tutorial/slide" + loop);
		}

		protected override void UnloadContent()
		{
			this.AudioManager.StopAll();

			foreach (GameScreen screen in this.screens)
			{
				screen.UnloadContent();
			}
		}

		/// <summary>
		/// Called by a match screen during its own update. Update clears the flag at the start of
		/// every frame.
		/// </summary>
		internal void SignalMatchScreenUpdate(MatchScreenBase screen)
		{
			this.hasMatchScreenUpdated = true;
			this.lastMatchScreen = screen;
		}

		public override void Update(GameTime gameTime)
		{
			this.hasMatchScreenUpdated = false;

			//If we were in trial mode and now we're not, this is
			//probably because the user has purchased the game,
			//so mark it as such and alert them to the purchase.
			if (!Guide.IsTrialMode)
			{
				if (this.wasTrialMode)
				{
					if (this.gamePurchased != null)
						gamePurchased(this, EventArgs.Empty);

					this.AwardManager.Enabled = true;
					AlertScreen screen = new AlertScreen(Resources.ThankYouMessage);
					this.AddScreen(screen, null);
				}
			}
			this.wasTrialMode = Guide.IsTrialMode;

			this.InputManager.Update(gameTime);
			this.TimerManager.Update();
			this.TransitionManager.Update();
			this.AudioManager.Update(gameTime);
			this.VibrationManager.Update();

			// Resets the manager's per-frame update flag, so the GetUpdateStatus check at the end
			// of Update reflects only this frame.
			if (this.MatchManager != null)
				this.MatchManager.ClearUpdateStatus();
			if (this.networkSession != null)
			{
				try
				{
					this.networkSession.Update();

					// A session that ended while the match was still in progress completes the
					// match. Any error from the session shows a network error screen instead of
					// stopping the frame.
					if ((this.networkSession != null)
						&& (this.networkSession.SessionState == NetworkSessionState.Ended)
						&& (this.MatchManager != null)
						&& (this.MatchManager.Status == MatchStatus.InProgress))
					{
						this.MatchManager.CompleteMatch();
					}
				}
				catch (Exception exc)
				{
					this.AddScreen(new NetworkErrorScreen(exc), null);
				}

				if (this.MatchManager != null)
					this.MatchManager.UpdateNetworking();
			}

			this.screensToUpdate.Clear();
			foreach (GameScreen screen in this.screens)
				this.screensToUpdate.Add(screen);

			// When the game window is inactive, no screen gets input this frame.
			Boolean otherScreenHasFocus = !this.Game.IsActive;
			Boolean coveredByOtherScreen = false;

			// Example with the stack [main, match, pause popup]: the popup is updated first and
			// takes input, but it covers nothing. The match screen then sees another screen has
			// focus and, being a non-popup, marks the main screen below it as covered.
			while (this.screensToUpdate.Count > 0)
			{
				// Pop the topmost screen off the waiting list.
				GameScreen screen = this.screensToUpdate[this.screensToUpdate.Count - 1];

				this.screensToUpdate.RemoveAt(this.screensToUpdate.Count - 1);

				// Update the screen.
				screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

				if (screen.State == ScreenState.Showing || screen.State == ScreenState.Visible)
				{
					// If this is the first active screen we came across,
					// give it a chance to handle input.
					if (!otherScreenHasFocus && screen.AcceptsInput)
					{
						this.inputScreen = screen;
						screen.HandleInput(gameTime, this.InputManager);
						otherScreenHasFocus = true;
					}

					// If this is an active non-popup, inform any subsequent
					// screens that they are covered by it.
					if (!screen.IsPopup)
					{
						coveredByOtherScreen = true;
						if (this.updateNotificationPosition)
						{
							Guide.NotificationPosition = screen.GuideNotificationPosition;
							this.updateNotificationPosition = false;
						}
					}
				}
			}

			// When no match screen updated this frame, the last one still runs its network update
			// during an online match in progress, so remote play keeps flowing.
			if (!this.hasMatchScreenUpdated && this.lastMatchScreen != null)
			{
				if (this.MatchManager != null && this.MatchManager.Status == MatchStatus.InProgress && !this.MatchManager.IsLocal)
					this.lastMatchScreen.PerformNetworkUpdate(gameTime);
			}

			if (this.MatchManager != null)
			{
				if (this.MatchManager.Status == MatchStatus.InProgress)
				{
					if (!this.MatchManager.IsLocal)
					{
						// Runs the manager's own update only if nothing has done so since
						// ClearUpdateStatus this frame.
						if(!this.MatchManager.GetUpdateStatus())
						    this.MatchManager.Update(gameTime);
					}
				}
			}
		}

		public override void Draw(GameTime gameTime)
		{
			// Bottom to top, so upper screens paint over lower ones. Hidden screens are skipped.
			for (int i = 0; i < this.screens.Count; i++)
			{
				GameScreen screen = this.screens[i];
				if (screen.State != ScreenState.Hidden)
					screen.Draw(gameTime);
			}
		}

		/// <summary>
		/// Fills the full-screen rectangle from LoadContent with black at the given alpha, for
		/// fades.
		/// </summary>
		public void DrawTransition(float alpha)
		{
			this.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
			this.SpriteBatch.Draw(this.Blank, this.fullScreen, Color.Black.WithAlpha(alpha));
			this.SpriteBatch.End();
		}

		/// <summary>
		/// Stats count only when at least one end was played. For a competitive match, IsWinning
		/// decides the result: true is a win, false a loss, null a tie, each split into local or
		/// ranked. Minutes played use the completion time, or now if the match never completed. The
		/// match and the session are then dropped, and the main screen reloads with a save as its
		/// callback.
		/// </summary>
		internal void DisposeMatch(PlayerIndex? controllingPlayer)
		{
			if (this.MatchManager != null)
			{
				if (this.PrimaryPlayer != null)
				{
					if (this.MatchManager.NumberOfEndsCompleted > 0)
					{
						foreach (Team team in this.MatchManager.Teams)
						{
							if (team.IsPrimaryPlayer())
							{
								if (this.MatchManager.IsCompetitive)
								{
									Boolean? winning = this.MatchManager.Score.IsWinning(team);
									if (winning != null)
									{
										if ((Boolean)winning)
										{
											if (this.MatchManager.IsLocal)
												this.PrimaryPlayer.Stats.LocalWins++;
											else
												this.PrimaryPlayer.Stats.RankedWins++;
										}
										else
										{
											if (this.MatchManager.IsLocal)
												this.PrimaryPlayer.Stats.LocalLosses++;
											else
												this.PrimaryPlayer.Stats.RankedLosses++;
										}
									}
									else
									{
										if (this.MatchManager.IsLocal)
											this.PrimaryPlayer.Stats.LocalTies++;
										else
											this.PrimaryPlayer.Stats.RankedTies++;
									}
								}

								this.PrimaryPlayer.LastChanged = DateTime.Now;
								break;
							}
						}
					}

					foreach (Team team in this.MatchManager.Teams)
					{
						if (team.IsPrimaryPlayer())
						{
							this.PrimaryPlayer.MatchEvents.Add(team.GetSkipInfo().MatchEvents);

							this.PrimaryPlayer.LastChanged = DateTime.Now;
							break;
						}
					}

					if (this.timeMatchStarted.HasValue)
					{
						if (!this.timeMatchCompleted.HasValue)
							this.timeMatchCompleted = DateTime.Now;

						this.PrimaryPlayer.Stats.MinutesPlayed +=
							(this.timeMatchCompleted.Value - this.timeMatchStarted.Value).TotalMinutes;
					}
				}

				this.MatchManager.Dispose();
				this.MatchManager = null;
			}

			if (this.networkSession != null && !this.networkSession.IsDisposed)
				this.networkSession.Dispose();
			this.networkSession = null;
			if (this.PrimaryPlayer != null)
				this.PrimaryPlayer.NetworkGamer = null;

			// Without an explicit controller, the main screen goes to the primary player, or to no
			// one if there is none.
			if (controllingPlayer == null && this.PrimaryPlayer != null)
				controllingPlayer = this.PrimaryPlayer.PlayerIndex;

			this.main.ControllingPlayer = controllingPlayer;
			this.main.Reset();

			EventHandler saveGame = new EventHandler(
				delegate(Object sender, EventArgs args)
				{
					SavePrimaryPlayer();
				});
			LoadingScreen.Load(true, controllingPlayer, saveGame, this.main);
		}

		/// <summary>
		/// A session is kept only when a match manager exists to take it. Otherwise it returns
		/// false and the session is not stored.
		/// </summary>
		internal Boolean ApplyNetworkSession(NetworkSession session)
		{
			Boolean success = false;

			if (this.MatchManager != null)
			{
				this.networkSession = session;
				this.MatchManager.InitializeNetworking(this.networkSession);
				success = true;
			}

			return success;
		}

		/// <summary>
		/// Any previous manager is disposed without recording stats, and both timestamps are
		/// cleared for the new match. The method always returns true.
		/// </summary>
		internal Boolean ApplyMatchManager(MatchManagerBase manager)
		{
			if (this.MatchManager != null)
			{
				this.MatchManager.Dispose();
				this.MatchManager = null;
			}

			this.timeMatchStarted = null;
			this.timeMatchCompleted = null;

			manager.MatchCompleted += new CurlingEventHandler<Result>(manager_MatchCompleted);
			manager.MatchStartRequest += new EventHandler(manager_MatchStartRequest);
			manager.MatchStarted += new EventHandler(manager_MatchStarted);
			manager.Shooting += new EventHandler(manager_Shooting);
			manager.ShotCompleted += new CurlingEventHandler<Shot>(manager_ShotCompleted);
			manager.PlayerJoined += new CurlingEventHandler<PlayerInfo>(match_PlayerJoined);

			this.MatchManager = manager;

			return true;
		}

		void manager_ShotCompleted(EventArgs<Shot> args)
		{
			// Only shots by the primary player's team count, and only while awards are enabled.
			if (this.AwardManager.Enabled && args.Target.Stone.Team.IsPrimaryPlayer())
			{
				dadooGames.Awards.AwardProgress awardPG = this.PrimaryPlayer.Awards.GetProgress(
					this.AwardManager.ByID(11));

				// Checked only while that award has no unlock value.
				if (!awardPG.Unlocked.HasValue)
				{
					MatchEventCount savedEvents = this.PrimaryPlayer.MatchEvents;
					MatchEventCount skipEvents = args.Target.Stone.Team.GetSkipInfo().MatchEvents;
					Boolean gotEmAll = true;
					// Each of the first 20 event types needs a nonzero count, saved plus this
					// match. For example, saved 0 and current 1 passes, but 0 and 0 stops the loop
					// with no unlock.
					for (Int32 loop = 0; loop < 20; loop++)
					{
						MatchEventType met = (MatchEventType)loop;
						if ((savedEvents[met] + skipEvents[met]) == 0)
						{
							gotEmAll = false;
							break;
						}
					}

					if (gotEmAll)
						this.AwardManager.Unlock(CurlingAwardManager.ALL_MEDALS, this.PrimaryPlayer.Awards);
				}
			}
		}

		void manager_Shooting(object sender, EventArgs e)
		{
			// Only stones of the primary player's team add to ShotsThrown.
			if (this.MatchManager.CurrentStone != null && this.MatchManager.CurrentStone.Team.IsPrimaryPlayer())
				this.PrimaryPlayer.Stats.ShotsThrown++;
		}

		void manager_MatchStarted(object sender, EventArgs e)
		{
			this.timeMatchStarted = DateTime.Now;
		}

		void manager_MatchStartRequest(object src, EventArgs e)
		{
			this.RequestStart(null);
		}

		void manager_MatchCompleted(EventArgs<Result> args)
		{
			this.timeMatchCompleted = DateTime.Now;

			// With end captures, a results screen follows unless one already holds input. The
			// results screen's path leads to disposal; without captures, the match is disposed at
			// once.
			if (this.game != null && this.game.EndCaptures.Count > 0)
			{
				Boolean isResultScreenActive = false;
				if (this.inputScreen != null)
				{
					if (this.inputScreen is ResultsScreen)
					{
						isResultScreenActive = true;
					}
				}

				if (!isResultScreenActive)
				{
					ResultsScreen screen = new ResultsScreen(this.game.EndCaptures);
					LoadingScreen.Load(true, null, screen);
				}
			}
			else
			{
				this.DisposeMatch(null);
			}
		}

		/// <summary>
		/// Starts an asynchronous profile fetch, with the player info as its state so the callback
		/// knows where the picture goes. Player types other than Local and Network are ignored.
		/// </summary>
		void match_PlayerJoined(EventArgs<PlayerInfo> args)
		{
			//Load profile pictures when a player joins the match
			try
			{
				switch (args.Target.Type)
				{
					case PlayerType.Local:
						{
							LocalPlayerInfo info = args.Target as LocalPlayerInfo;
							info.NetworkGamer.BeginGetProfile(match_EndGetProfile, info);
							break;
						}
					case PlayerType.Network:
						{
							NetworkPlayerInfo info = args.Target as NetworkPlayerInfo;
							info.NetworkGamer.BeginGetProfile(match_EndGetProfile, info);
							break;
						}
				}
			}
			catch (Exception) { }
		}

		/// <summary>
		/// Runs when the fetch ends and stores the gamer picture on the matching info object. Any
		/// error leaves the picture unset.
		/// </summary>
		void match_EndGetProfile(IAsyncResult result)
		{
			try
			{
				GamerProfile profile = null;
				PlayerInfo info = result.AsyncState as PlayerInfo;
				switch (info.Type)
				{
					case PlayerType.Local:
						{
							LocalPlayerInfo localInfo = info as LocalPlayerInfo;
							profile = localInfo.NetworkGamer.EndGetProfile(result);
							localInfo.GamerPicture = profile.GamerPicture;
							break;
						}
					case PlayerType.Network:
						{
							NetworkPlayerInfo networkInfo = info as NetworkPlayerInfo;
							profile = networkInfo.NetworkGamer.EndGetProfile(result);
							networkInfo.GamerPicture = profile.GamerPicture;
							break;
						}
				}
			}
			catch (Exception) { }
		}

		/// <summary>
		/// Acts only on a Ready match. It builds the screen for the match type, with end captures
		/// only for scored types. A host also starts the network game. It returns true once loading
		/// begins, and the match itself starts in game_Loaded.
		/// </summary>
		internal bool RequestStart(PlayerIndex? controllingPlayer)
		{
			Boolean success = false;
			if (this.MatchManager != null)
			{
				if (this.MatchManager.Status == MatchStatus.Ready)
				{
					switch (this.MatchManager.MatchType)
					{
						case MatchType.Traditional:
							this.game = new TraditionalMatchScreen();
							this.game.EnableEndCaptures = true;
							break;
						case MatchType.Skins:
							this.game = new SkinsMatchScreen();
							this.game.EnableEndCaptures = true;
							break;
						case MatchType.Targets:
							this.game = new TargetsMatchScreen();
							this.game.EnableEndCaptures = true;
							break;
						case MatchType.Practice:
							this.game = new PracticeMatchScreen();
							this.game.EnableEndCaptures = false;
							break;
						case MatchType.Tutorial:
							this.game = new TutorialMatchScreen();
							this.game.EnableEndCaptures = false;
							break;
					}

					if (this.NetworkSession != null && this.NetworkSession.IsHost)
						this.NetworkSession.StartGame();

					// With no controller given, the primary player's controller is used, so a
					// primary player must exist here.
					if (controllingPlayer == null)
						controllingPlayer = this.PrimaryPlayer.PlayerIndex;
					LoadingScreen.Load(true, controllingPlayer, new EventHandler(game_Loaded), this.game);

					success = true;
				}
			}

			return success;
		}

		void game_Loaded(object src, EventArgs e)
		{
			// Known from the start, so a networked match stays in sync in a window that has had
			// no focus since (its screen takes no input there).
			this.lastMatchScreen = this.game;
			// Starts the match only after its screen has loaded, so the screen exists when play
			// begins.
			this.MatchManager.StartMatch();
		}
	}
}
