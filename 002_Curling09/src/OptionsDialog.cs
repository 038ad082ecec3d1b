/*
 * Builds a settings menu for the controlling player inside a dialog. Each row pairs a text label
 * with a selector list bound to one stored option. LoadContent picks what to edit. When the
 * controller is the primary player, it edits that player's Options, including its Controller
 * settings, and adds music volume, sound effect volume and visual assistance rows. For any other
 * controller, it shows only the three controller rows, backed by options the screen manager
 * returns for that index. Every selector writes its new value back the moment it changes, then
 * plays the change sound. The base dialog drives sizing and placement through
 * SetMaximumContentWidth and SetContentPosition.
 */
namespace Curling09 {
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Graphics;
    using dadooGames.UI;

    /// <summary>
    /// A dialog that displays options.
    /// </summary>
    public class OptionsDialog : ContentDialogBase {
        /// <summary>
        /// Holds one container item per setting; it stays empty until LoadContent configures it and
        /// adds the rows.
        /// </summary>
        private SettingsMenu menu;

        /// <summary>
        /// Eleven-step volume selector; it is built only when gameOptions is non-null and otherwise
        /// stays null.
        /// </summary>
        private TextSingleSelectList<float> musicVolume;

        /// <summary>
        /// Same eleven steps and default as musicVolume, bound to the sound effect volume; null
        /// unless game options are edited.
        /// </summary>
        private TextSingleSelectList<float> soundEffectVolume;

        /// <summary>
        /// No/Yes selector bound to controllerOptions.InvertYAxis; built for every controller.
        /// </summary>
        private TextSingleSelectList<bool> invertYAxis;

        /// <summary>
        /// Bound to controllerOptions.MoveWithRightThumbStick, shown with No/Yes.
        /// </summary>
        private TextSingleSelectList<bool> reverseThumbsticks;

        /// <summary>
        /// Holds the disabled flag itself, so false is labelled On and true Off.
        /// </summary>
        private TextSingleSelectList<bool> disableVibration;

        /// <summary>
        /// Off/On selector bound to gameOptions.VisualAssistance; null unless game options are
        /// edited.
        /// </summary>
        private TextSingleSelectList<bool> visualAssistance;

        /// <summary>
        /// The primary player's Options when the controller is the primary player, otherwise null.
        /// Null hides the three game-wide rows and stops handlers from stamping LastChanged.
        /// </summary>
        private Options gameOptions;

        /// <summary>
        /// Target of the three controller rows: gameOptions.Controller for the primary player, or
        /// the screen manager's options for the controller's index.
        /// </summary>
        private ControllerOptions controllerOptions;

        /// <summary>
        /// Gets or sets the label to display for the controls.
        /// </summary>
        /// <value>The controls label.</value>
        public ImageLabel ControlsLabel {
            // Optional; PerformLayout adds it first to the dialog's labels and leaves it out when
            // null.
            get; set;
        }

        /// <summary>
        /// Gets or sets the label to display that says the player
        /// can change the storage device.
        /// </summary>
        /// <value>The change storage device label.</value>
        public ImageLabel ChangeStorageDeviceLabel {
            // Optional; added after ControlsLabel and skipped when null.
            get; set;
        }

        /// <summary>
        /// Gets or sets the label to display that says the player
        /// can accept any selections.
        /// </summary>
        /// <value>The accept label.</value>
        public ImageLabel AcceptLabel {
            // Optional; added last among the labels and skipped when null.
            get; set;
        }

        /// <summary>
        /// Gets or sets the sound effect to play when the player navigates.
        /// </summary>
        /// <value>The navigate sound effect.</value>
        public SoundEffect NavigateSoundEffect {
            // Played by OnNavigate when the menu selection moves; null keeps navigation silent.
            get; set;
        }

        /// <summary>
        /// Gets or sets the sound effect to play when the player changes a setting.
        /// </summary>
        /// <value>The change sound effect.</value>
        public SoundEffect ChangeSettingSoundEffect {
            // Played by OnSettingChanged after any selector changes value; null keeps changes
            // silent.
            get; set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OptionsDialog"/> class.
        /// </summary>
        public OptionsDialog()
            : base() {
            this.menu = new SettingsMenu();
        }

        /// <summary>
        /// Loads the graphics content.
        /// </summary>
        public override void LoadContent() {
            // Controller must be set first: its index is compared with the primary player's and
            // later passed to the vibration manager.
            if (!this.Controller.HasValue) {
                throw new InvalidOperationException(
                        "Controlling player is required");
            }

            // The primary player edits its own saved Options, so changes flow into that object
            // directly.
            PrimaryPlayer primary = ScreenManager.Current.PrimaryPlayer;
            if (primary.PlayerIndex == this.Controller.Value) {
                this.gameOptions = primary.Options;
                this.controllerOptions = this.gameOptions.Controller;
            } else {
                // For other controllers no game options are edited, so every gameOptions != null
                // branch below is skipped.
                this.gameOptions = null;
                this.controllerOptions = ScreenManager.Current.GetControllerOptions(this.Controller.Value);
            }

            this.menu.Enabled = true;
            this.menu.InputManager = ScreenManager.Current.InputManager;
            this.menu.Content = this.Content;
            this.menu.SpriteBatch = base.SpriteBatch;
            this.menu.ContainerSpacing = 15;
            this.menu.HideSelectionWhenDisabled = true;

            // Normal and selected item styles differ only in colour, with the same font and
            // padding, so only the highlight colour changes when selection moves.
            this.menu.Style.Visibility = 1;
            this.menu.ItemStyle.Visibility = 1;
            this.menu.ItemStyle.Font = this.Content.Load<SpriteFont>("Fonts/information");
            this.menu.ItemStyle.ForeColor = Color.White;
            this.menu.ItemStyle.Padding = new Vector4(15, 5, 15, 5);
            this.menu.SelectedItemStyle.Visibility = 1;
            this.menu.SelectedItemStyle.Font = this.Content.Load<SpriteFont>("Fonts/information");
            this.menu.SelectedItemStyle.ForeColor = DrawingHelper.Blue;
            this.menu.SelectedItemStyle.Padding = new Vector4(15, 5, 15, 5);

            // Reused as a variable only; each row assigns a new instance before it is added.
            ContainerMenuItem item;

            if (this.gameOptions != null) {
                this.musicVolume = new TextSingleSelectList<float>();
                // Wrapping is off for the volume lists, while the two-choice lists below turn it
                // on.
                this.musicVolume.AllowInputWrap = false;
                this.musicVolume.InputManager = ScreenManager.Current.InputManager;
                this.musicVolume.Content = this.Content;
                this.musicVolume.SpriteBatch = base.SpriteBatch;
                this.musicVolume.Style.Visibility = 1;
                this.musicVolume.Style.Font = ScreenManager.Current.DefaultFont;
                this.musicVolume.Style.ForeColor = Color.White;
                this.musicVolume.EnabledBackColor = Color.White;
                this.musicVolume.EnabledForeColor = DrawingHelper.Blue;
                this.musicVolume.Style.Padding = new Vector4(10, 0, 10, 0);
                // Eleven entries: 0 with the off text, then i * 0.1f for i = 1..10 formatted with
                // "{0:0%}". For example, i = 3 gives 0.3 shown as "30%", and i = 10 gives 1.0
                // shown as "100%".
                this.musicVolume.AddItem(0f, Resources.Options_VolumeOff);
                for (int i = 1; i <= 10; i++) {
                    this.musicVolume.AddItem(i * 0.1f, string.Format("{0:0%}", i * 0.1f));
                }
                // The stored volume is nullable; when unset, CurlingGame.DEFAULT_VOLUME is
                // selected. It is assigned before any handler is attached, so this initial
                // selection reaches neither the write-back nor the sound.
                this.musicVolume.SelectedValue = this.gameOptions.MusicVolume.GetValueOrDefault(CurlingGame.DEFAULT_VOLUME);
                // Loaded and laid out here, before it is placed in a menu row.
                this.musicVolume.LoadContent();
                this.musicVolume.PerformLayout();
                // Writes the choice into gameOptions at once and stamps the primary player's
                // LastChanged with the current time. No separate save step exists in this dialog.
                this.musicVolume.SelectionChanged += delegate(object src, EventArgs e) {
                    if (this.gameOptions != null) {
                        this.gameOptions.MusicVolume = this.musicVolume.SelectedValue;
                        ScreenManager.Current.PrimaryPlayer.LastChanged = DateTime.Now;
                    }
                };
                // Attached after the write-back, so the change sound plays once the new value is
                // stored.
                this.musicVolume.SelectionChanged += new EventHandler(
                        this.OnSettingChanged);

                // Value is the row's label text; Container is the selector drawn with it.
                item = new ContainerMenuItem();
                item.Value = Resources.Menu_Options_MusicVolume;
                item.Container = this.musicVolume;
                this.menu.AddItem(item);

                // Mirrors musicVolume step for step but reads and writes SoundEffectVolume.
                this.soundEffectVolume = new TextSingleSelectList<float>();
                this.soundEffectVolume.AllowInputWrap = false;
                this.soundEffectVolume.InputManager = ScreenManager.Current.InputManager;
                this.soundEffectVolume.Content = this.Content;
                this.soundEffectVolume.SpriteBatch = base.SpriteBatch;
                this.soundEffectVolume.Style.Visibility = 1;
                this.soundEffectVolume.Style.Font = ScreenManager.Current.DefaultFont;
                this.soundEffectVolume.Style.ForeColor = Color.White;
                this.soundEffectVolume.EnabledBackColor = Color.White;
                this.soundEffectVolume.EnabledForeColor = DrawingHelper.Blue;
                this.soundEffectVolume.Style.Padding = new Vector4(10, 0, 10, 0);
                this.soundEffectVolume.AddItem(0f, Resources.Options_VolumeOff);
                for (int i = 1; i <= 10; i++) {
                    this.soundEffectVolume.AddItem(i * 0.1f, string.Format("{0:0%}", i * 0.1f));
                }
                // Falls back to the same CurlingGame.DEFAULT_VOLUME as music when unset.
                this.soundEffectVolume.SelectedValue = this.gameOptions.SoundEffectVolume.GetValueOrDefault(CurlingGame.DEFAULT_VOLUME);
                this.soundEffectVolume.LoadContent();
                this.soundEffectVolume.PerformLayout();
                this.soundEffectVolume.SelectionChanged += delegate(object src, EventArgs e) {
                    if (this.gameOptions != null) {
                        this.gameOptions.SoundEffectVolume = this.soundEffectVolume.SelectedValue;
                        ScreenManager.Current.PrimaryPlayer.LastChanged = DateTime.Now;
                    }
                };
                this.soundEffectVolume.SelectionChanged += new EventHandler(
                        this.OnSettingChanged);

                item = new ContainerMenuItem();
                item.Value = Resources.Menu_Options_SoundEffectVolume;
                item.Container = this.soundEffectVolume;
                this.menu.AddItem(item);
            }

            // Controller rows exist for every controller and write to controllerOptions without a
            // gameOptions check. Only the LastChanged stamp depends on gameOptions.
            this.invertYAxis = new TextSingleSelectList<bool>();
            this.invertYAxis.AllowInputWrap = true;
            this.invertYAxis.InputManager = ScreenManager.Current.InputManager;
            this.invertYAxis.Content = this.Content;
            this.invertYAxis.SpriteBatch = base.SpriteBatch;
            this.invertYAxis.Style.Visibility = 1;
            this.invertYAxis.Style.Font = ScreenManager.Current.DefaultFont;
            this.invertYAxis.Style.ForeColor = Color.White;
            this.invertYAxis.EnabledBackColor = Color.White;
            this.invertYAxis.EnabledForeColor = DrawingHelper.Blue;
            this.invertYAxis.Style.Padding = new Vector4(10, 0, 10, 0);
            this.invertYAxis.AddItem(false, Resources.No);
            this.invertYAxis.AddItem(true, Resources.Yes);
            // GetValueOrDefault() with no argument selects false (No) when the option has never
            // been set.
            this.invertYAxis.SelectedValue = this.controllerOptions.InvertYAxis.GetValueOrDefault();
            this.invertYAxis.LoadContent();
            this.invertYAxis.PerformLayout();
            this.invertYAxis.SelectionChanged += delegate(object src, EventArgs e) {
                this.controllerOptions.InvertYAxis = this.invertYAxis.SelectedValue;
                if (this.gameOptions != null) {
                    ScreenManager.Current.PrimaryPlayer.LastChanged = DateTime.Now;
                }
            };
            this.invertYAxis.SelectionChanged += new EventHandler(
                    this.OnSettingChanged);
            item = new ContainerMenuItem();
            item.Value = Resources.Menu_Options_InvertYAxis;
            item.Container = this.invertYAxis;
            this.menu.AddItem(item);

            this.reverseThumbsticks = new TextSingleSelectList<bool>();
            this.reverseThumbsticks.AllowInputWrap = true;
            this.reverseThumbsticks.InputManager = ScreenManager.Current.InputManager;
            this.reverseThumbsticks.Content = this.Content;
            this.reverseThumbsticks.SpriteBatch = base.SpriteBatch;
            this.reverseThumbsticks.Style.Visibility = 1;
            this.reverseThumbsticks.Style.Font = ScreenManager.Current.DefaultFont;
            this.reverseThumbsticks.Style.ForeColor = Color.White;
            this.reverseThumbsticks.EnabledBackColor = Color.White;
            this.reverseThumbsticks.EnabledForeColor = DrawingHelper.Blue;
            this.reverseThumbsticks.Style.Padding = new Vector4(10, 0, 10, 0);
            this.reverseThumbsticks.AddItem(false, Resources.No);
            this.reverseThumbsticks.AddItem(true, Resources.Yes);
            // An unset value selects false, shown as No.
            this.reverseThumbsticks.SelectedValue = this.controllerOptions.MoveWithRightThumbStick.GetValueOrDefault();
            this.reverseThumbsticks.LoadContent();
            this.reverseThumbsticks.PerformLayout();
            this.reverseThumbsticks.SelectionChanged += delegate(object src, EventArgs e) {
                this.controllerOptions.MoveWithRightThumbStick = this.reverseThumbsticks.SelectedValue;
                if (this.gameOptions != null) {
                    ScreenManager.Current.PrimaryPlayer.LastChanged = DateTime.Now;
                }
            };
            this.reverseThumbsticks.SelectionChanged += new EventHandler(
                    this.OnSettingChanged);

            item = new ContainerMenuItem();
            item.Value = Resources.Menu_Options_MoveWithRightThumbStick;
            item.Container = this.reverseThumbsticks;
            this.menu.AddItem(item);

            this.disableVibration = new TextSingleSelectList<bool>();
            this.disableVibration.AllowInputWrap = true;
            this.disableVibration.InputManager = ScreenManager.Current.InputManager;
            this.disableVibration.Content = this.Content;
            this.disableVibration.SpriteBatch = base.SpriteBatch;
            this.disableVibration.Style.Visibility = 1;
            this.disableVibration.Style.Font = ScreenManager.Current.DefaultFont;
            this.disableVibration.Style.ForeColor = Color.White;
            this.disableVibration.EnabledBackColor = Color.White;
            this.disableVibration.EnabledForeColor = DrawingHelper.Blue;
            this.disableVibration.Style.Padding = new Vector4(10, 0, 10, 0);
            // Since the value means disabled, false (vibration active) is labelled On; an unset
            // option therefore shows On.
            this.disableVibration.AddItem(false, Resources.On);
            this.disableVibration.AddItem(true, Resources.Off);
            this.disableVibration.SelectedValue = this.controllerOptions.DisableVibration.GetValueOrDefault();
            this.disableVibration.LoadContent();
            this.disableVibration.PerformLayout();
            this.disableVibration.SelectionChanged += delegate(object src, EventArgs e) {
                this.controllerOptions.DisableVibration = this.disableVibration.SelectedValue;
                // Besides storing the flag, this applies it immediately to the vibration manager
                // for this controller's index.
                ScreenManager.Current.VibrationManager.SetDisabled(this.Controller.Value,
                    this.disableVibration.SelectedValue);
                if (this.gameOptions != null) {
                    ScreenManager.Current.PrimaryPlayer.LastChanged = DateTime.Now;
                }
            };
            this.disableVibration.SelectionChanged += new EventHandler(
                    this.OnSettingChanged);

            item = new ContainerMenuItem();
            item.Value = Resources.Menu_Options_DisableVibration;
            item.Container = this.disableVibration;
            this.menu.AddItem(item);

            // Visual assistance is a game option, so it appears only for the primary player.
            if (this.gameOptions != null) {
                this.visualAssistance = new TextSingleSelectList<bool>();
                this.visualAssistance.AllowInputWrap = true;
                this.visualAssistance.InputManager = ScreenManager.Current.InputManager;
                this.visualAssistance.Content = this.Content;
                this.visualAssistance.SpriteBatch = base.SpriteBatch;
                this.visualAssistance.Style.Visibility = 1;
                this.visualAssistance.Style.Font = ScreenManager.Current.DefaultFont;
                this.visualAssistance.Style.ForeColor = Color.White;
                this.visualAssistance.EnabledBackColor = Color.White;
                this.visualAssistance.EnabledForeColor = DrawingHelper.Blue;
                this.visualAssistance.Style.Padding = new Vector4(10, 0, 10, 0);
                // Unlike disableVibration, this list is in direct sense: false is Off and true is
                // On.
                this.visualAssistance.AddItem(false, Resources.Off);
                this.visualAssistance.AddItem(true, Resources.On);
                this.visualAssistance.SelectedValue = this.gameOptions.VisualAssistance.GetValueOrDefault();
                this.visualAssistance.LoadContent();
                this.visualAssistance.PerformLayout();
                this.visualAssistance.SelectionChanged += delegate(object src, EventArgs e) {
                    if (this.gameOptions != null) {
                        this.gameOptions.VisualAssistance = this.visualAssistance.SelectedValue;
                        ScreenManager.Current.PrimaryPlayer.LastChanged = DateTime.Now;
                    }
                };
                this.visualAssistance.SelectionChanged += new EventHandler(
                    this.OnSettingChanged);

                item = new ContainerMenuItem();
                item.Value = Resources.Menu_Options_VisualAssistance;
                item.Container = this.visualAssistance;
                this.menu.AddItem(item);
            }

            // Attached after every row is added; the menu's own LoadContent runs last, once all
            // rows are present.
            this.menu.SelectionChanged += new MenuItemEventHandler<string>(
                    this.OnNavigate);
            this.menu.LoadContent();
        }

        /// <summary>
        /// Shared by all six selectors; each runs its write-back delegate before this one because
        /// that delegate was attached first.
        /// </summary>
        private void OnSettingChanged(object src, EventArgs e) {
            if (this.ChangeSettingSoundEffect != null) {
                this.ChangeSettingSoundEffect.Play();
            }
        }

        /// <summary>
        /// Triggered by the menu's SelectionChanged, that is, moving between rows rather than
        /// changing a value.
        /// </summary>
        private void OnNavigate(MenuBase<String> src, MenuItem<String> item) {
            if (this.NavigateSoundEffect != null) {
                this.NavigateSoundEffect.Play();
            }
        }

        /// <summary>
        /// Sets the content position.
        /// </summary>
        /// <param name="contentPosition">Content position.</param>
        protected override void SetContentPosition(Vector2 contentPosition) {
            // The base dialog computes this position; the menu is simply placed there.
            this.menu.Position = contentPosition;
        }

        /// <summary>
        /// Sets the width available for the content.
        /// </summary>
        /// <param name="width">Width.</param>
        /// <returns>Height of the content after using the width.</returns>
        protected override float SetMaximumContentWidth(float width) {
            // The old layout is cleared so the new width takes effect. The width is rounded up so
            // the menu never gets less than it was offered: 300.2 becomes 301. The returned height
            // is the laid-out Y plus Margin.Y minus Margin.W. For example, Y 200 with Margin.Y 10
            // and Margin.W 4 returns 206.
            this.menu.ClearLayout();
            this.menu.Style.Width = (int)Math.Ceiling(width);
            return this.menu.PerformLayout().Y + this.menu.Style.Margin.Y
                    - this.menu.Style.Margin.W;
        }

        /// <summary>
        /// Draws the content.
        /// </summary>
        /// <param name="gameTime">State snapshot of the game's timing values.</param>
        protected override void DrawContent(GameTime gameTime) {
            this.menu.Draw(gameTime);
        }

        /// <summary>
        /// Performs the layout.
        /// </summary>
        public override void PerformLayout() {
            // Cleared first so repeated layouts do not duplicate labels. Order is controls,
            // storage device, accept, with null labels skipped.
            base.Labels.Clear();
            if (this.ControlsLabel != null) {
                base.Labels.Add(this.ControlsLabel);
            }
            if (this.ChangeStorageDeviceLabel != null) {
                base.Labels.Add(this.ChangeStorageDeviceLabel);
            }
            if (this.AcceptLabel != null) {
                base.Labels.Add(this.AcceptLabel);
            }
            base.PerformLayout();
        }

        /// <summary>
        /// Updates the dialog.
        /// </summary>
        /// <param name="gameTime">State snapshot of the game's timing values.</param>
        public override void Update(GameTime gameTime) {
            // Only the menu is updated; the dialog adds no input handling of its own.
            this.menu.Update(gameTime);
        }
    }
}
