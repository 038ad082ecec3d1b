/*
 * Runs a practice match on top of MatchScreenBase and adds a HUD with three states: a default
 * state that shows the options and retry prompts, an options bar, and an edit mode where the
 * player places stones with an overhead cursor. The state lives in editMode and optionsVisible.
 * HandleInput and DrawHUD both test editMode first, so edit mode wins, and both ignore the HUD
 * while a shot is in progress. LoadContent creates the stone-target cursor, the map and the song
 * display as components, loads the sounds, and lays out two rows of button labels centred at the
 * bottom of the title-safe area. A preset choice arrives through ShotPresetScreen's Selected
 * event, which only sets a flag; HandleInput consumes that flag after base input handling to close
 * the options bar and re-enable the shot provider.
 */
using System;
using FarseerGames.FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using dadooGames;
using dadooGames.UI;

namespace Curling09
{
    class PracticeMatchScreen : MatchScreenBase
    {
        PracticeMatchManager matchManager;
        ShotPresetScreen presetScreen;
        PracticeMapComponent map;
        SongDiplayComponent songDisplay;
        PracticeStoneTargetProvider targetProvider;
        /// <summary>
        /// Entering edit mode clears optionsVisible, so both flags are never set by this class at
        /// the same time.
        /// </summary>
        bool optionsVisible;
        bool editMode;
        /// <summary>
        /// The camera that was active before edit mode switched to the overhead camera; leaving
        /// edit mode restores it only if the overhead camera is still current.
        /// </summary>
        ICameraService previousCamera;
        Texture2D corner, blank;

        Rectangle optionsBounds;
        ImageLabel labelOptions, labelRepeat;
        ImageLabel labelColorOption, labelPresetOption, labelEditOption, labelCancelOption;

        Rectangle editBounds;
        ImageLabel labelColorEdit, labelClearEdit, labelAddEdit, labelCancelEdit;

        SoundEffect actionSound, optionSound, occupiedSound;

        /// <summary>
        /// Set by presetScreen_Selected and consumed, then cleared, at the end of the next
        /// HandleInput.
        /// </summary>
        bool presetSelectedSinceLastUpdate;

        protected override GamerPresenceMode InitialPresenceMode
        {
            get { return GamerPresenceMode.PracticeMode; }
        }

        #region Constructors
        public PracticeMatchScreen()
        {
            // The `as` cast yields null when the screen manager's match manager is not a
            // PracticeMatchManager, and the rest of the class uses it without checks, so a
            // practice match manager must already be installed when this screen is constructed.
            matchManager = ScreenManager.MatchManager as PracticeMatchManager;
            GuideNotificationPosition = NotificationPosition.TopLeft;
            // One preset screen is created per practice screen and pushed again each time X is
            // pressed in the options bar.
            presetScreen = new ShotPresetScreen();
            VibrateOnDuplicateCollisions = false;
        }
        #endregion

        #region Initialization
        public override void LoadContent()
        {
            base.LoadContent();

            presetScreen.LoadContent();
            // LoadContent is called on the preset screen here directly, and Selected is subscribed
            // only once, so reopening the preset screen adds no further handlers.
            presetScreen.Selected += new EventHandler<EventArgs>(presetScreen_Selected);

            targetProvider = new PracticeStoneTargetProvider(Game);
            targetProvider.InputManager = ScreenManager.InputManager;
            targetProvider.Initialize();
            Components.Add(targetProvider);

            map = new PracticeMapComponent(Game, matchManager);
            map.SpriteBatch = SpriteBatch;
            // The map draws the target provider as its edit cursor, so the provider must exist
            // before the map is set up.
            map.EditCursor = targetProvider;
            map.Initialize();
            Components.Add(map);

            songDisplay = new SongDiplayComponent(Game);
            songDisplay.TransitionManager = ScreenManager.TransitionManager;
            songDisplay.SpriteBatch = SpriteBatch;
            // Copies the map's top-left corner once, after map.Initialize, so the song display
            // does not follow later changes to the map.
            songDisplay.Position = map.TopLeftCorner;
            songDisplay.Initialize();
            Components.Add(songDisplay);

            actionSound = Content.Load<SoundEffect>("Sounds/Menu/activate");
            optionSound = Content.Load<SoundEffect>("Sounds/Menu/option");
            occupiedSound = Content.Load<SoundEffect>("Sounds/Menu/activate-fail");
            corner = Content.Load<Texture2D>("corner-15x15");
            blank = Content.Load<Texture2D>("blank");

            SpriteFont font = ScreenManager.DefaultFont;
            Rectangle safeArea = Game.GraphicsDevice.Viewport.TitleSafeArea;

            labelOptions = new ImageLabel();
            labelOptions.SpriteBatch = SpriteBatch;
            labelOptions.Image = Content.Load<Texture2D>("button-Y");
            labelOptions.Text = Resources.Menu_Practice_Options;
            labelOptions.Spacing = 5;
            labelOptions.Style.ForeColor = Color.Black;
            labelOptions.Style.Font = font;
            labelOptions.PerformLayout();
            labelOptions.Style.Visibility = 1f;
            // PerformLayout runs first so Style.Height is known; the label sits at the bottom-left
            // of the safe area, e.g. Y 36, height 648 and label height 30 give a top edge of 654.
            labelOptions.Position = new Vector2(safeArea.X, safeArea.Y + safeArea.Height - labelOptions.Style.Height.GetValueOrDefault());

            labelRepeat = new ImageLabel();
            labelRepeat.SpriteBatch = SpriteBatch;
            labelRepeat.Image = Content.Load<Texture2D>("button-back");
            labelRepeat.Text = Resources.Menu_Practice_Retry;
            labelRepeat.Spacing = 5;
            labelRepeat.Style.ForeColor = Color.Black;
            labelRepeat.Style.Font = font;
            labelRepeat.PerformLayout();
            // Stacks the retry label 5 pixels above the options label. Its Visibility is not set
            // here; EnableCurrentProvider sets it once a previous stone exists.
            labelRepeat.Position = new Vector2(labelOptions.Position.X, labelOptions.Position.Y - labelRepeat.Style.Height.GetValueOrDefault() - 5);


            labelColorOption = new ImageLabel();
            labelColorOption.SpriteBatch = SpriteBatch;
            labelColorOption.Image = Content.Load<Texture2D>("button-Y");
            labelColorOption.Text = Resources.Menu_Practice_OptionsChangeColor;
            labelColorOption.Spacing = 5;
            labelColorOption.Style.Margin = new Vector4(0, 0, 15, 0);
            labelColorOption.Style.ForeColor = Color.White;
            labelColorOption.Style.Font = font;
            labelColorOption.Style.Visibility = 1f;
            labelColorOption.PerformLayout();

            labelPresetOption = new ImageLabel();
            labelPresetOption.SpriteBatch = SpriteBatch;
            labelPresetOption.Image = Content.Load<Texture2D>("button-X");
            labelPresetOption.Text = Resources.Menu_Practice_OptionsLoadShot;
            labelPresetOption.Spacing = 5;
            labelPresetOption.Style.Margin = new Vector4(0, 0, 15, 0);
            labelPresetOption.Style.ForeColor = Color.White;
            labelPresetOption.Style.Font = font;
            labelPresetOption.Style.Visibility = 1f;
            labelPresetOption.PerformLayout();

            labelEditOption = new ImageLabel();
            labelEditOption.SpriteBatch = SpriteBatch;
            labelEditOption.Image = Content.Load<Texture2D>("button-A");
            labelEditOption.Text = Resources.Menu_Practice_OptionsEdit;
            labelEditOption.Spacing = 5;
            labelEditOption.Style.Margin = new Vector4(0, 0, 15, 0);
            labelEditOption.Style.ForeColor = Color.White;
            labelEditOption.Style.Font = font;
            labelEditOption.Style.Visibility = 1f;
            labelEditOption.PerformLayout();

            labelCancelOption = new ImageLabel();
            labelCancelOption.SpriteBatch = SpriteBatch;
            labelCancelOption.Image = Content.Load<Texture2D>("button-B");
            labelCancelOption.Text = Resources.Menu_Practice_OptionsDone;
            labelCancelOption.Spacing = 5;
            labelCancelOption.Style.ForeColor = Color.White;
            labelCancelOption.Style.Font = font;
            labelCancelOption.Style.Visibility = 1f;
            labelCancelOption.PerformLayout();

            // Horizontal and vertical padding between each bar's rounded box and its row of
            // labels.
            Point padding = new Point(25, 15);
            optionsBounds = new Rectangle();
            // The options bar is exactly as wide as its four labels laid end to end, plus padding
            // on both sides.
            optionsBounds.Width =
                labelColorOption.Style.Width.GetValueOrDefault() +
                labelPresetOption.Style.Width.GetValueOrDefault() +
                labelEditOption.Style.Width.GetValueOrDefault() +
                labelCancelOption.Style.Width.GetValueOrDefault() +
                padding.X * 2;
            optionsBounds.Height = labelColorOption.Style.Height.GetValueOrDefault() + padding.Y * 2;
            // Centred horizontally and flush with the bottom of the safe area: safe X 64, width
            // 1152 and a bar 800 wide give X = 64 + 176 = 240.
            optionsBounds.X = safeArea.X + (safeArea.Width - optionsBounds.Width) / 2;
            optionsBounds.Y = safeArea.Y + safeArea.Height - optionsBounds.Height;

            Vector2 position = new Vector2();
            position.X = optionsBounds.X + padding.X;
            position.Y = optionsBounds.Y + padding.Y;

            // Labels are placed left to right, each starting where the previous label's width
            // ends.
            labelColorOption.Position = position;
            position.X += labelColorOption.Style.Width.GetValueOrDefault();
            labelPresetOption.Position = position;
            position.X += labelPresetOption.Style.Width.GetValueOrDefault();
            labelEditOption.Position = position;
            position.X += labelEditOption.Style.Width.GetValueOrDefault();
            labelCancelOption.Position = position;

            labelColorEdit = new ImageLabel();
            labelColorEdit.SpriteBatch = SpriteBatch;
            labelColorEdit.Image = Content.Load<Texture2D>("button-Y");
            labelColorEdit.Text = Resources.Menu_Practice_EditChangeColor;
            labelColorEdit.Spacing = 5;
            labelColorEdit.Style.ForeColor = Color.White;
            labelColorEdit.Style.Font = font;
            labelColorEdit.Style.Margin = new Vector4(0, 0, 15, 0);
            labelColorEdit.Style.Visibility = 1f;
            labelColorEdit.PerformLayout();

            labelClearEdit = new ImageLabel();
            labelClearEdit.SpriteBatch = SpriteBatch;
            labelClearEdit.Image = Content.Load<Texture2D>("button-X");
            labelClearEdit.Text = Resources.Menu_Practice_EditClear;
            labelClearEdit.Spacing = 5;
            labelClearEdit.Style.ForeColor = Color.White;
            labelClearEdit.Style.Font = font;
            labelClearEdit.Style.Margin = new Vector4(0, 0, 15, 0);
            labelClearEdit.Style.Visibility = 1f;
            labelClearEdit.PerformLayout();

            labelAddEdit = new ImageLabel();
            labelAddEdit.SpriteBatch = SpriteBatch;
            labelAddEdit.Image = Content.Load<Texture2D>("button-A");
            labelAddEdit.Text = Resources.Menu_Practice_EditAdd;
            labelAddEdit.Spacing = 5;
            labelAddEdit.Style.ForeColor = Color.White;
            labelAddEdit.Style.Font = font;
            labelAddEdit.Style.Margin = new Vector4(0, 0, 15, 0);
            labelAddEdit.Style.Visibility = 1f;
            labelAddEdit.PerformLayout();

            labelCancelEdit = new ImageLabel();
            labelCancelEdit.SpriteBatch = SpriteBatch;
            labelCancelEdit.Image = Content.Load<Texture2D>("button-B");
            labelCancelEdit.Text = Resources.Menu_Practice_EditDone;
            labelCancelEdit.Spacing = 5;
            labelCancelEdit.Style.ForeColor = Color.White;
            labelCancelEdit.Style.Font = font;
            labelCancelEdit.Style.Visibility = 1f;
            labelCancelEdit.PerformLayout();
            
            editBounds = new Rectangle();
            editBounds.Width =
                labelColorEdit.Style.Width.GetValueOrDefault() +
                labelClearEdit.Style.Width.GetValueOrDefault() +
                labelAddEdit.Style.Width.GetValueOrDefault() +
                labelCancelEdit.Style.Width.GetValueOrDefault() +
                padding.X * 2;
            // Uses the options row's label height, so both bars have the same height.
            editBounds.Height = labelColorOption.Style.Height.GetValueOrDefault() + padding.Y * 2;
            editBounds.X = safeArea.X + (safeArea.Width - editBounds.Width) / 2;
            editBounds.Y = safeArea.Y + safeArea.Height - editBounds.Height;
            // The position vector from the options row is reused, so it is reset to the edit bar's
            // padded corner before the second row is placed.
            position.X = editBounds.X + padding.X;
            position.Y = editBounds.Y + padding.Y;

            labelColorEdit.Position = position;
            position.X += labelColorEdit.Style.Width.GetValueOrDefault();
            labelClearEdit.Position = position;
            position.X += labelClearEdit.Style.Width.GetValueOrDefault();
            labelAddEdit.Position = position;
            position.X += labelAddEdit.Style.Width.GetValueOrDefault();
            labelCancelEdit.Position = position;
        }

        /// <summary>
        /// Applies the preset only when one was chosen, but sets the flag in every case, so the
        /// options bar closes on the next input pass either way.
        /// </summary>
        void presetScreen_Selected(object sender, EventArgs e)
        {
            ShotPreset preset = presetScreen.SelectedShotPreset;
            if (preset != null)
            {
                matchManager.ApplyPreset(presetScreen.SelectedShotPreset);
            }
            presetSelectedSinceLastUpdate = true;
        }

        /// <summary>
        /// Each time the base class enables the current provider, the HUD drops back to its default
        /// state: edit mode ends, the cursor is disabled, the options bar is hidden and the options
        /// prompt is shown. The retry prompt is made visible only once PreviousStone exists, and
        /// nothing here hides it again.
        /// </summary>
        protected override void EnableCurrentProvider()
        {
            base.EnableCurrentProvider();
            editMode = false;            
            targetProvider.Enabled = false;

            optionsVisible = false;
            labelOptions.Style.Visibility = 1f;

            if (matchManager.PreviousStone != null)
            {
                labelRepeat.Style.Visibility = 1f;
            }
        }
        #endregion

        /// <summary>
        /// Within each state the else-if chains act on at most one of the state's buttons per call.
        /// exitOption records that a submenu closed, so the shot provider is enabled again only
        /// after base.HandleInput has run for this frame.
        /// </summary>
        public override void HandleInput(GameTime gameTime, InputManager input)
        {
            bool exitOption = false;

            if (!matchManager.ShotInprogress)
            {
                PlayerIndex pi;
                if (editMode)
                {
                    if (input.IsB(ControllingPlayer, out pi))
                    {
                        editMode = false;
                        targetProvider.Enabled = false;
                        exitOption = true;
                        // If the player switched cameras during edit mode, that camera is kept
                        // instead of restoring previousCamera.
                        if (CurrentCamera == OverheadCamera)
                            CurrentCamera = previousCamera;
                    }
                    else if (input.IsX(ControllingPlayer, out pi))
                    {
                        // X empties the sheet and also resets the shot trails.
                        ShotTrailComponent.Reset();
                        matchManager.ClearSheet();
                    }
                    else if (input.IsY(ControllingPlayer, out pi))
                    {
                        optionSound.Play();
                        // Cycles the cursor colour through TEAM_COLORS. An unlisted colour gives
                        // IndexOf -1, which wraps to index 0; with two colours, index 1 goes to (1
                        // + 1) % 2 = 0.
                        colorIndex = CurlingGame.TEAM_COLORS.IndexOf(targetProvider.Color);
                        colorIndex = (colorIndex + 1) % CurlingGame.TEAM_COLORS.Count;
                        targetProvider.Color = CurlingGame.TEAM_COLORS[colorIndex];
                    }
                    else if (input.IsA(ControllingPlayer, out pi))
                    {
                        // A needs a cursor target and a free spot. It reuses the first physics
                        // body that is neither active nor current, with a random rotation in [0,
                        // 2π). If every body is in use it plays the occupied sound;
                        // ValidateStonePosition plays that sound itself on a rejected spot.
                        var position = targetProvider.TargetPosition;
                        if (position != null && ValidateStonePosition(position.Value))
                        {
                            bool added = false;
                            foreach (var physics in matchManager.Physics)
                            {
                                if (!physics.Active && !physics.Current)
                                {
                                    physics.Color = targetProvider.Color;
                                    physics.Position = position.Value;
                                    physics.Rotation = Utilities.Random * MathHelper.TwoPi;
                                    physics.Active = true;
                                    added = true;
                                    break;
                                }
                            }
                            if (!added)
                                occupiedSound.Play();
                        }
                    }
                    
                }
                else if (optionsVisible)
                {
                    if (input.IsB(ControllingPlayer, out pi))
                    {
                        optionsVisible = false;
                        exitOption = true;
                    }
                    else if (input.IsY(ControllingPlayer, out pi) && matchManager.CurrentStone != null)
                    {
                        optionSound.Play();
                        colorIndex = CurlingGame.TEAM_COLORS.IndexOf(matchManager.CurrentStone.Color);
                        colorIndex = (colorIndex + 1) % CurlingGame.TEAM_COLORS.Count;
                        matchManager.CurrentStone.Color = CurlingGame.TEAM_COLORS[colorIndex];
                    }
                    else if (input.IsX(ControllingPlayer, out pi))
                    {
                        actionSound.Play();
                        // The preset screen is pushed on top of this one; its choice comes back
                        // through presetScreen_Selected rather than through this call.
                        ScreenManager.AddScreen(presetScreen, ControllingPlayer);
                    }
                    else if (input.IsA(ControllingPlayer, out pi))
                    {
                        actionSound.Play();
                        editMode = true;
                        optionsVisible = false;
                        // The cursor is bound to the player index that pressed A, and it starts in
                        // the current stone's colour.
                        targetProvider.PlayerIndex = pi;
                        targetProvider.Color = matchManager.CurrentStone.Color;
                        targetProvider.Enabled = true;

                        // Saves the active camera, then resets the overhead camera and makes it
                        // current, so edit mode always starts from the overhead camera's reset
                        // view.
                        previousCamera = CurrentCamera;
                        OverheadCamera.Reset();
                        CurrentCamera = OverheadCamera;
                    }
                }
                else
                {
                    if (input.IsY(ControllingPlayer, out pi))
                    {
                        actionSound.Play();
                        // Disabling the provider stops the shot controls from reacting while the
                        // options bar is open; B or a preset choice enables it again.
                        CurrentProvider.Enabled = false;
                        optionsVisible = true;
                    }

                    // Back is tested separately from Y rather than with else, so both can act in
                    // the same call.
                    if (input.IsBack(ControllingPlayer, out pi))
                        matchManager.RepeatLastShot();
                }
            }

            base.HandleInput(gameTime, input);

            if (exitOption)
                CurrentProvider.Enabled = true;

            // Runs after base input handling and closes the options bar much as B does, also
            // making sure the options prompt is visible.
            if (presetSelectedSinceLastUpdate)
            {
                optionsVisible = false;
                CurrentProvider.Enabled = true;
                labelOptions.Style.Visibility = 1f;
                presetSelectedSinceLastUpdate = false;
            }
        }

        protected override void UpdateCameras(InputManager input, PlayerIndex playerIndex, ControllerOptions options)
        {
            base.UpdateCameras(input, playerIndex, options);
            // Runs after the base class picks this frame's camera, so the cursor always projects
            // through the camera that is current.
            targetProvider.Camera = CurrentCamera;
        }

        /// <summary>
        /// Scratch value for the colour cycling in HandleInput; nothing depends on it between
        /// calls.
        /// </summary>
        int colorIndex;
        protected override void SetCameraIsForward(bool isForward)
        {
            base.SetCameraIsForward(isForward);
            // The map also treats the stone camera as a forward view, while the cursor uses only
            // the flag passed in.
            map.IsForwardView = isForward || CurrentCamera == StoneCamera;
            targetProvider.IsForwardView = isForward;
        }

        /// <summary>
        /// Chooses the same state as HandleInput, in the same order: the edit bar, then the options
        /// bar, then the two prompts, and nothing while a shot is in progress.
        /// </summary>
        protected override void DrawHUD()
        {
            base.DrawHUD();
            if (!matchManager.ShotInprogress)
            {
                if (editMode)
                {
                    DrawingHelper.DrawRectangle(editBounds, DrawingHelper.Blue, corner, blank, SpriteBatch);
                    labelColorEdit.Draw(GameTime);
                    labelClearEdit.Draw(GameTime);
                    labelAddEdit.Draw(GameTime);
                    labelCancelEdit.Draw(GameTime);
                }
                else if (optionsVisible)
                {
                    DrawingHelper.DrawRectangle(optionsBounds, DrawingHelper.Blue, corner, blank, SpriteBatch);
                    labelColorOption.Draw(GameTime);
                    labelPresetOption.Draw(GameTime);
                    labelEditOption.Draw(GameTime);
                    labelCancelOption.Draw(GameTime);
                }
                else
                {
                    labelOptions.Draw(GameTime);
                    labelRepeat.Draw(GameTime);
                }
            }
        }

        public override void UnloadContent()
        {
            base.UnloadContent();
            // The song display is disposed here, after the base unload.
            songDisplay.Dispose();
        }

        /// <summary>
        /// Rejects a spot when a circle of radius 2.28 around it, in the units of the stone
        /// positions, touches any active, non-current stone: any containment result other than
        /// Disjoint counts. The occupied sound plays here, so callers need not play it for a
        /// rejected spot.
        /// </summary>
        private bool ValidateStonePosition(Vector2 position)
        {
            CircularArea area = new CircularArea();
            area.Center = position;
            area.Radius = 2.28f;

            bool valid = true;
            foreach (var item in matchManager.Physics)
            {
                if (item.Active && !item.Current)
                {
                    float distance;
                    if (Utilities.Contains(area, item, out distance) != ContainmentType.Disjoint)
                    {
                        valid = false;
                        break;
                    }
                }
            }
            if (!valid)
            {
                occupiedSound.Play();
            }
            return valid;
        }
    }
}
