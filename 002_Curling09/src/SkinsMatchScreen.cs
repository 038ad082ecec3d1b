/*
 * Runs the HUD for a skins match on top of MatchScreenBase. LoadContent creates the medal popup,
 * map, song display, log, profile and score components, then subscribes to the match manager's
 * ShotStarted and MatchEvent events. Those handlers update the profile, log and medal popups as
 * play goes on. The score component's TopRightChanged event keeps the timeout counter beside the
 * score.
 */
using CurlingGameCommon;
using Curling09.Data;
using FarseerGames.FarseerPhysics.Collisions;
using dadooGames;
using dadooGames.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;


namespace Curling09
{
	class SkinsMatchScreen : MatchScreenBase
	{

		#region Fields & Properties

		// UI Components

		MapComponentBase map;
		LogComponent log;
		ScoreComponent score;
		ProfileComponent profile;
		MedalManager medalManager;
		SongDiplayComponent songDisplay;

		#endregion

		protected override string GetMatchSettingsText(MatchManagerBase manager)
		{
			// Expects a SkinsMatchManager; for any other manager the as cast yields null, and
			// reading FreeGuardRuleCount then throws.
			SkinsMatchManager skins = manager as SkinsMatchManager;
			// Example: with two ends completed out of eight and a rule count of 3, this gives the
			// skins title, then the end label with 3 of 8, then the free guard rule label with the
			// Lobby_FreeGuardRule_3 text. Any count other than 0 or 3 shows the _4 text.
			return string.Format(
				"{0}\n{1} {2} of {3}{4}\n{5}: {6}",
				Resources.Menu_Main_Skins,
				Resources.End_Traditional,
				manager.NumberOfEndsCompleted + 1,
				manager.NumberOfEnds,
				string.Empty,
				Resources.Lobby_FreeGuardRule,
				skins.FreeGuardRuleCount == 0 ? Resources.Lobby_FreeGuardRule_0 :
					skins.FreeGuardRuleCount == 3 ? Resources.Lobby_FreeGuardRule_3 :
					Resources.Lobby_FreeGuardRule_4);
		}

		public override void LoadContent()
		{
			base.LoadContent();

			Rectangle safeArea = this.Game.GraphicsDevice.Viewport.TitleSafeArea;

			// Medal Manager component
			medalManager = new MedalManager(
				ScreenManager.Game,
				Content.Load<Texture2D>("medals"),
				64,
				68);
			medalManager.SpriteBatch = SpriteBatch;
			medalManager.StartingDuration = 750;
			medalManager.OnDuration = 2500;
			medalManager.EndingDuration = 750;
			medalManager.TransitionManager = this.ScreenManager.TransitionManager;
			// Anchored at the left edge of the title-safe area, 110 pixels above its bottom.
			medalManager.Position = new Vector2(safeArea.X, safeArea.Bottom - 110);
			medalManager.MedalAwardedSound = Content.Load<SoundEffect>("Sounds/medal");
			Components.Add(medalManager);

			// Map component
			map = new TraditionalMapComponent(ScreenManager.Game, this.ScreenManager.MatchManager as TraditionalMatchManager);
			map.SpriteBatch = SpriteBatch;
			map.Initialize(); // init immediately so we are able to locate some sub-components
			Components.Add(map);

			// Song and artist display
			songDisplay = new SongDiplayComponent(Game);
			songDisplay.TransitionManager = ScreenManager.TransitionManager;
			songDisplay.SpriteBatch = SpriteBatch;
			// Needs the map to be initialized already, since its TopLeftCorner is read here.
			songDisplay.Position = map.TopLeftCorner;
			songDisplay.Initialize(); // init immediately
			Components.Add(songDisplay);

			// Log component
			log = new LogComponent(ScreenManager.Game);
			log.SpriteBatch = SpriteBatch;
			log.Initialize();
			log.Position = new Vector2(safeArea.X + 10, safeArea.Y + 65);
			Components.Add(log);

			// Profile component
			profile = new ProfileComponent(ScreenManager.Game);
			profile.SpriteBatch = SpriteBatch;
			profile.Initialize();
			Components.Add(profile);

			// Score component
			score = new ScoreComponent(ScreenManager.Game);
			score.MatchManager = ScreenManager.MatchManager;
			score.SpriteBatch = SpriteBatch;
			// Subscribed before score.Initialize, so the timeout counter follows the score's
			// top-right corner whenever it moves.
			score.TopRightChanged += (e, n) => PositionTimeoutCounter();
			score.Initialize();
			Components.Add(score);

			this.ScreenManager.MatchManager.ShotStarted += end_ShotStarted;
			this.ScreenManager.MatchManager.MatchEvent += match_MatchEvent;
		}

		void PositionTimeoutCounter()
		{
			Vector2 position = score.TopRight;
			position.X += 10;
			position.Y += 7;
			TimeoutCounter.Position = position;
		}

		void match_MatchEvent(MatchEventType type, PlayerInfo playerInfo)
		{
			// Only local players get a medal popup; every match event is still written to the
			// log.
			if (playerInfo.Type == PlayerType.Local)
				medalManager.Add(type);

			this.log.AddItem(MedalResourceManager.GetName(type));
		}

		void end_ShotStarted(Curling09.Data.EventArgs<Shot> e)
		{
			profile.Team = e.Target.Stone.Team;
			profile.ForeColor = e.Target.Stone.Team.Color;

			// The singular message is used when exactly one shot remains; otherwise the remaining
			// count is formatted into the plural message.
			if (ScreenManager.MatchManager.ShotsRemaining == 1)
				log.AddItem(Resources.ShotSingle_Skins);
			else
				log.AddItem(string.Format(Resources.ShotMulti_Skins, ScreenManager.MatchManager.ShotsRemaining));
		}

		protected override void SetCameraIsForward(bool isForward)
		{
			base.SetCameraIsForward(isForward);
			// The map also uses its forward view whenever the stone camera is active, even if
			// isForward is false.
			map.IsForwardView = isForward || CurrentCamera == StoneCamera;
		}

		protected override void DrawHUD()
		{
			// Recomputed on every HUD draw, so the map and profile come back as soon as the
			// end-complete screen is gone.
			map.Visible = !EndCompleteScreenVisible;
			profile.Visible = !EndCompleteScreenVisible;
			base.DrawHUD();
		}

		public override void UnloadContent()
		{
			base.UnloadContent();
			songDisplay.Dispose();
		}
	}
}
