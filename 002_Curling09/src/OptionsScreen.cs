/*
 * Shows the options dialog as a popup over a translucent black overlay, with button hints for
 * leaving and, when allowed, for changing the storage device. LoadContent builds the hint labels
 * and sizes the dialog from the title-safe area. HandleInput passes each update to the dialog and
 * then reacts to B, X and Y. Draw paints the overlay and then the dialog in one immediate sprite
 * batch. A new storage device is chosen through a StorageDeviceScreen, whose DeviceSelected event
 * stores the device on the screen manager and enables saving.
 */
namespace Curling09 {
    using System;
    using dadooGames.UI;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;

    class OptionsScreen : GameScreen {
        SpriteBatch spriteBatch;
        OptionsDialog dialog;
        Rectangle fullScreen;
        SoundEffect activateSound;

        /// <summary>
        /// Forwards to the dialog. LoadContent copies the colour into TitleColor once, so later
        /// changes do not recolour the title.
        /// </summary>
        public Color BackColor {
            get { return dialog.BackColor; }
            set { dialog.BackColor = value; }
        }
        public string AcceptText { get; set; }
        public string ChangeStorageText { get; set; }
        public bool AllowChangingStorage { get; set; }
        public string ControlsText { get; set; }
        /// <summary>
        /// Alpha of the black overlay, from 0 to 1; the default 0.85 hides most of what lies
        /// underneath.
        /// </summary>
        public float OverlayTransparency { get; set; }

        /// <summary>
        /// The texts come from resources and can be replaced before LoadContent reads them.
        /// </summary>
        public OptionsScreen() : base() {
            IsPopup = true;
            AcceptText = Resources.Options_Accept;
            ControlsText = Resources.Options_Controls;
            ChangeStorageText = Resources.Options_ChangeStorageDevice;
            OverlayTransparency = 0.85f;

            dialog = new OptionsDialog();
            dialog.BackColor = DrawingHelper.Blue;
        }

        public override void LoadContent() {
            spriteBatch = new SpriteBatch(ScreenManager.GraphicsDevice);

            fullScreen = new Rectangle();
            fullScreen.X = 0;
            fullScreen.Y = 0;
            // The overlay covers the whole viewport, not just the title-safe area.
            fullScreen.Width = Game.GraphicsDevice.Viewport.Width;
            fullScreen.Height = Game.GraphicsDevice.Viewport.Height;

            ImageLabel acceptLabel = new ImageLabel();
            acceptLabel.SpriteBatch = spriteBatch;
            acceptLabel.Image = Game.Content.Load<Texture2D>("button-B");
            acceptLabel.Text = AcceptText;
            acceptLabel.Spacing = 5;
            acceptLabel.SpriteBatch = spriteBatch;
            acceptLabel.Style.ForeColor = Color.White;
            acceptLabel.Style.Font = ScreenManager.DefaultFont;
            acceptLabel.Style.Margin = new Vector4(0, 0, 15, 0);

            ImageLabel controlsLabel = new ImageLabel();
            controlsLabel.SpriteBatch = spriteBatch;
            controlsLabel.Image = Game.Content.Load<Texture2D>("button-X");
            controlsLabel.Text = ControlsText;
            controlsLabel.Spacing = 5;
            controlsLabel.SpriteBatch = spriteBatch;
            controlsLabel.Style.ForeColor = Color.White;
            controlsLabel.Style.Font = ScreenManager.DefaultFont;
            controlsLabel.Style.Margin = new Vector4(0, 0, 15, 0);

            ImageLabel changeStorageLabel = null;
            // The storage hint is created only when changing storage is allowed and the
            // controlling player is the primary, non-default player. Otherwise the label stays
            // null.
            if (AllowChangingStorage && ControllingPlayer != null && ScreenManager.PrimaryPlayer != null && !ScreenManager.PrimaryPlayer.IsDefault) {
                if (ScreenManager.PrimaryPlayer.PlayerIndex == ControllingPlayer.Value) {
                    changeStorageLabel = new ImageLabel();
                    changeStorageLabel.SpriteBatch = spriteBatch;
                    changeStorageLabel.Image = Game.Content.Load<Texture2D>("button-Y");
                    changeStorageLabel.Text = ChangeStorageText;
                    changeStorageLabel.Spacing = 5;
                    changeStorageLabel.SpriteBatch = spriteBatch;
                    changeStorageLabel.Style.ForeColor = Color.White;
                    changeStorageLabel.Style.Font = ScreenManager.DefaultFont;
                    changeStorageLabel.Style.Margin = new Vector4(0, 0, 15, 0);
                }
            }

            dialog.Controller = ControllingPlayer;
            dialog.GraphicsDevice = Game.GraphicsDevice;
            dialog.SpriteBatch = spriteBatch;
            dialog.RightAlignLabels = true;
            dialog.Corner = Game.Content.Load<Texture2D>("corner-15x15");
            dialog.Blank = Game.Content.Load<Texture2D>("blank");
            dialog.Style.Visibility = 1.0f;
            dialog.Style.Font = ScreenManager.DefaultFont;
            dialog.Style.Padding = new Vector4(15);
            dialog.Style.ForeColor = Color.White;
            dialog.Spacing = 15;
            dialog.TitleColor = dialog.BackColor;
            dialog.AcceptLabel = acceptLabel;
            dialog.ControlsLabel = null;
            dialog.ChangeStorageDeviceLabel = changeStorageLabel;
            dialog.NavigateSoundEffect = Game.Content.Load<SoundEffect>("Sounds/Menu/navigate");
            dialog.ChangeSettingSoundEffect = Game.Content.Load<SoundEffect>("Sounds/Menu/option");
            Rectangle safeArea = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;
            // The dialog is 60% of the title-safe width and half its height; a 1000 by 600 safe
            // area gives 600 by 300.
            dialog.Style.Width = (int)(safeArea.Width * 0.60f);
            dialog.Style.Height = safeArea.Height / 2;

            dialog.Content = Game.Content;
            // Layout runs last, once size, spacing and labels have all been assigned.
            dialog.Initialize();
            dialog.PerformLayout();

            activateSound = Game.Content.Load<SoundEffect>("Sounds/Menu/activate");
        }

        public override void HandleInput(GameTime gameTime, InputManager input) {
            // The dialog is updated before the screen's own buttons are checked.
            dialog.Update(gameTime);

            PlayerIndex controller;
            // B closes the screen, matching the button-B image on the accept hint.
            if (input.IsB(ControllingPlayer, out controller)) {
                this.Exit();
            }

            // X opens the controls screen on top, for the controller that pressed it.
            if (input.IsX(ControllingPlayer, out controller)) {
                activateSound.Play();
                ScreenManager.AddScreen(new ControlsScreen(), controller);
            }

            if (AllowChangingStorage) {
                if (input.IsY(ControllingPlayer, out controller)) {
                    // Y works only when the label exists, so it carries the same player checks as
                    // LoadContent.
                    if (dialog.ChangeStorageDeviceLabel != null) {
                        activateSound.Play();
                        StorageDeviceScreen device = new StorageDeviceScreen();
                        device.DeviceSelected += new EventHandler<EventArgs>(StorageDeviceScreen_LoadDeviceSelected);
                        ScreenManager.AddScreen(device, controller);
                    }
                }
            }
        }

        /// <summary>
        /// A null Device leaves the current device and saving state unchanged. Otherwise the device
        /// is stored and saving is enabled for the primary player.
        /// </summary>
        void StorageDeviceScreen_LoadDeviceSelected(object src, EventArgs e) {
            StorageDeviceScreen screen = src as StorageDeviceScreen;
            if (screen.Device != null) {
                ScreenManager.StorageDevice = screen.Device;
                ScreenManager.PrimaryPlayer.EnableSaving = true;
            }
        }

        public override void Draw(GameTime gameTime) {
            // Immediate mode with non-premultiplied blending applies the overlay alpha directly,
            // and the dialog draws on top in call order.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);

            spriteBatch.Draw(ScreenManager.Blank, fullScreen, Color.Black.WithAlpha(OverlayTransparency));

            dialog.Draw(gameTime);

            spriteBatch.End();
        }
    }
}
