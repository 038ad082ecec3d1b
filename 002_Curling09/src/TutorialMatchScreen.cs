/*
 * Runs the curling tutorial as a match screen driven by a TutorialMatchManager. LoadContent adds
 * the map and song display components, then fills the manager with steps in sequence: intro alerts
 * and timed hints, guided shots, sweeping, camera control, then house, guard and take-out shots.
 * OnVisible shows the how-to screen, and its removal starts the tutorial. The manager's
 * TutorialComplete event disposes the match.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using dadooGames.UI;
using Curling09;
using Microsoft.Xna.Framework.GamerServices;
using dadooGames;

namespace Curling09
{
	class TutorialMatchScreen : MatchScreenBase
	{
		/// <summary>
		/// Tutorial shots are played without the stone assistance outline.
		/// </summary>
		protected override bool AllowStoneAssistanceOutline
		{
			get
			{
				return false;
			}
		}

		TutorialMatchManager matchManager;
		MapComponentBase map;
		SongDiplayComponent songDisplay;

		protected override GamerPresenceMode InitialPresenceMode
		{
			get
			{
				return GamerPresenceMode.TutorialMode;
			}
		}

		public TutorialMatchScreen()
		{
			// Expects the screen manager to hold a TutorialMatchManager already; the as cast
			// yields null for any other match manager.
			matchManager = ScreenManager.MatchManager as TutorialMatchManager;
			// Camera switching stays locked until the change-camera hint step is activated.
			CurlingGame.PreventCameraChange = true;
			VibrateOnDuplicateCollisions = false;
		}

		public override void LoadContent()
		{
			base.LoadContent();

			// The map is created first because the song display is placed at map.TopLeftCorner.
			map = new TutorialMapComponent(Game, matchManager);
			map.SpriteBatch = SpriteBatch;
			map.Initialize();
			Components.Add(map);

			songDisplay = new SongDiplayComponent(Game);
			songDisplay.TransitionManager = ScreenManager.TransitionManager;
			songDisplay.SpriteBatch = SpriteBatch;
			songDisplay.Position = map.TopLeftCorner;
			songDisplay.Initialize();
			Components.Add(songDisplay);

			LoadTutorial();

			matchManager.TutorialComplete += matchManager_TutorialComplete;
		}

		void matchManager_TutorialComplete(object sender, EventArgs e)
		{
			ScreenManager.DisposeMatch(ControllingPlayer);
		}

		protected override void SetCameraIsForward(bool isForward)
		{
			base.SetCameraIsForward(isForward);

			// The map shows the forward view when the camera faces forward, and also whenever the
			// stone camera is current, whatever isForward says.
			map.IsForwardView = isForward || CurrentCamera == StoneCamera;
		}

		protected override void OnVisible()
		{
			// The tutorial is not started here; it begins only when the how-to screen is removed.
			var howTo = new HowToCurlScreen();

			howTo.Removing += (e,n) =>
			{
				matchManager.StartTutorial();
			};

			Curling09.ScreenManager.Current.AddScreen(howTo, ControllingPlayer);
		}

		void LoadTutorial()
		{
			ControllerOptions controllerOptions;
			PrimaryPlayer primaryPlayer = ScreenManager.PrimaryPlayer;

			// Options come from the primary player's saved options when that player is
			// controlling; otherwise the screen manager supplies options for that pad.
			if (primaryPlayer.PlayerIndex == ControllingPlayer.Value)
			{
				controllerOptions = primaryPlayer.Options.Controller;
			}
			else
			{
				controllerOptions = ScreenManager.GetControllerOptions(ControllingPlayer.Value);
			}

			// When true, Tutorial_MoveBroomRight and Tutorial_MoveCameraLeft are shown; false or
			// unset gives Tutorial_MoveBroomLeft and Tutorial_MoveCameraRight.
			bool moveWithRightStick = controllerOptions.MoveWithRightThumbStick.GetValueOrDefault();

			float overlayTransparency = 0f;
			TimerTutorialStep timerStep;
			GameScreenTutorialStep screenStep;

			// Milliseconds for each timed hint screen: 3500 is 3.5 seconds, which for a
			// TimedImageScreen is the wait before Next can be used.
			const float defaultTimerDuration = 3500;

			#region Intro

			screenStep = new GameScreenTutorialStep();
			screenStep.GameScreen = new AlertScreen(Resources.Tutorial_MoveBroomIntro) { OverlayTransparency = overlayTransparency };
			matchManager.AddStep(screenStep);

			screenStep = new GameScreenTutorialStep();
			screenStep.GameScreen = new TimedTextScreen(moveWithRightStick ? Resources.Tutorial_MoveBroomRight : Resources.Tutorial_MoveBroomLeft)
			{
				Milliseconds = defaultTimerDuration,
				OverlayTransparency = 0f,
				HorizontalAligment = AlignmentX.Center,
				VerticalAligment = AlignmentY.Middle,
			};
			matchManager.AddStep(screenStep);


			screenStep = new GameScreenTutorialStep();
			screenStep.GameScreen = new AlertScreen(Resources.Tutorial_ChangeSpinIntro) { OverlayTransparency = overlayTransparency };
			matchManager.AddStep(screenStep);

			screenStep = new GameScreenTutorialStep();
			screenStep.GameScreen = new TimedImageScreen(Content.Load<Texture2D>("Tutorial/spin"))
			{
				Milliseconds = defaultTimerDuration,
				OverlayTransparency = 0f,
				HorizontalAligment = AlignmentX.Center,
				VerticalAligment = AlignmentY.Middle,
			};
			matchManager.AddStep(screenStep);

			screenStep = new GameScreenTutorialStep();
			screenStep.GameScreen = new AlertScreen(Resources.Tutorial_PowerIntro) { OverlayTransparency = overlayTransparency };
			matchManager.AddStep(screenStep);

			screenStep = new GameScreenTutorialStep();
			screenStep.GameScreen = new TimedTextScreen(Resources.Tutorial_Power)
			{
				Milliseconds = defaultTimerDuration,
				OverlayTransparency = 0f,
				HorizontalAligment = AlignmentX.Center,
				VerticalAligment = AlignmentY.Middle,
			};
			matchManager.AddStep(screenStep);

			var firstShotStep = new DescribedFullShotTutorialStep()
			{
				DescriptionImage = Content.Load<Texture2D>("Tutorial/first-shot"),
				MatchManager = matchManager,
			};
			matchManager.AddStep(firstShotStep);


			var secondShotStep = new DescribedStartShotTutorialStep()
			{
				DescriptionText = Resources.Tutorial_SecondShot,
				MatchManager = matchManager,
			};
			matchManager.AddStep(secondShotStep);

			timerStep = new TimerTutorialStep();
			// Half-second pause between the second shot and the sweeping lesson.
			timerStep.Milliseconds = 500;
			matchManager.AddStep(timerStep);

			#endregion Intro

			#region Sweeping

			screenStep = new GameScreenTutorialStep();
			screenStep.GameScreen = new AlertScreen(Resources.Tutorial_SweepingIntro) { OverlayTransparency = overlayTransparency };
			matchManager.AddStep(screenStep);

			var sweepingStep = new DescribedCompleteShotTutorialStep()
			{
				DescriptionText = Resources.Tutorial_Sweeping,
				MatchManager = matchManager,
			};
			matchManager.AddStep(sweepingStep);


			screenStep = new GameScreenTutorialStep();
			screenStep.GameScreen = new TimedTextScreen(moveWithRightStick ? Resources.Tutorial_MoveCameraLeft : Resources.Tutorial_MoveCameraRight)
			{
				Milliseconds = defaultTimerDuration,
				OverlayTransparency = 0f,
				HorizontalAligment = AlignmentX.Center,
				VerticalAligment = AlignmentY.Middle,
			};
			matchManager.AddStep(screenStep);


			screenStep = new GameScreenTutorialStep();
			screenStep.GameScreen = new TimedImageScreen(Content.Load<Texture2D>("Tutorial/change-camera"))
			{
				Milliseconds = defaultTimerDuration,
				OverlayTransparency = 0f,
				HorizontalAligment = AlignmentX.Center,
				VerticalAligment = AlignmentY.Middle,
			};

			// This handler undoes the camera lock set in the constructor once the change-camera
			// hint becomes active.
			screenStep.Activated += delegate
			{
				CurlingGame.PreventCameraChange = false;
			};

			matchManager.AddStep(screenStep);

			#endregion Sweeping

			// Clears the sheet and resets the cameras before the house, guard and take-out shots.
			matchManager.AddStep(new ClearSheetTutorialStep() { MatchManager = matchManager });
			matchManager.AddStep(new ResetCamerasTutorialStep() { Screen = this });

			#region House

			screenStep = new GameScreenTutorialStep();
			screenStep.GameScreen = new AlertScreen(Resources.Tutorial_House) { OverlayTransparency = overlayTransparency };
			matchManager.AddStep(screenStep);

			var houseStep = new HouseFullShotTutorialStep() { MatchManager = matchManager };

			// Whenever the house step resets, a failure alert is pushed for the step's controlling
			// player; the guard and take-out steps repeat this pattern with their own texts.
			houseStep.Resetting += delegate
			{
				ScreenManager.AddScreen(new AlertScreen(Resources.Tutorial_HouseFailed) { OverlayTransparency = overlayTransparency },
					houseStep.ControllingPlayer);
			};

			matchManager.AddStep(houseStep);

			#endregion House

			#region Guard

			screenStep = new GameScreenTutorialStep();
			screenStep.GameScreen = new AlertScreen(Resources.Tutorial_Guard) { OverlayTransparency = overlayTransparency };
			matchManager.AddStep(screenStep);

			var guardStep = new GuardFullShotTutorialStep() { MatchManager = matchManager };

			guardStep.Resetting += delegate
			{
				ScreenManager.AddScreen(new AlertScreen(Resources.Tutorial_GuardFailed) { OverlayTransparency = overlayTransparency },
					guardStep.ControllingPlayer);
			};

			matchManager.AddStep(guardStep);

			#endregion Guard

			#region Take-out

			screenStep = new GameScreenTutorialStep();
			screenStep.GameScreen = new AlertScreen(Resources.Tutorial_Takeout) { OverlayTransparency = overlayTransparency };
			matchManager.AddStep(screenStep);

			var takeoutStep = new TakeoutFullShotTutorialStep() { MatchManager = matchManager };

			takeoutStep.Resetting += delegate
			{
				ScreenManager.AddScreen(new AlertScreen(Resources.Tutorial_TakeoutFailed) { OverlayTransparency = overlayTransparency},
					takeoutStep.ControllingPlayer);
			};

			matchManager.AddStep(takeoutStep);

			#endregion Take-out

			#region Complete

			screenStep = new GameScreenTutorialStep();
			screenStep.GameScreen = new AlertScreen(Resources.Tutorial_Complete)
			{
				OverlayTransparency = overlayTransparency,
				DismissText = Resources.Tutorial_CompleteDismiss,
			};

			screenStep.Activated += delegate
			{
			};
			
			matchManager.AddStep(screenStep);
			
			#endregion Complete
		}

		/// <summary>
		/// Resets the rear-house camera and makes it current; internal, so other types in this
		/// assembly can call it.
		/// </summary>
		internal void ResetCameras()
		{
			RearHouseCamera.Reset();
			CurrentCamera = RearHouseCamera;
		}

		public override void UnloadContent()
		{
			base.UnloadContent();

			// The song display is disposed explicitly after the base unload.
			songDisplay.Dispose();
		}
	}
}
