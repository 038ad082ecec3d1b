/*
 * Shows a popup over a dimmed viewport that hosts a stats dialog with A, X and Y labels named for
 * awards, medals and general stats, plus a B label that closes it. LoadContent runs once per
 * instance, building the labels and handing the dialog its input manager, sounds, content manager
 * and size before initializing and laying it out. Each input pass first lets the dialog update
 * itself, then B raises Cancelled and exits. Draw paints the overlay and the dialog in one batch.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using dadooGames.UI;
using Microsoft.Xna.Framework.Audio;

namespace Curling09
{
    public class StatsScreen : GameScreen
    {
        /// <summary>
        /// Passes straight through to the dialog, so it applies whenever it is set, while the title
        /// colour stays white.
        /// </summary>
        public Color BackColor
        {
            get { return dialog.BackColor; }
            set { dialog.BackColor = value; }
        }

        public string CancelText { get; set; }
        public float OverlayTransparency { get; set; }
        private SpriteBatch spriteBatch;
        private StatsDialog dialog;
        private Rectangle fullScreen;
        /// <summary>
        /// Makes LoadContent a no-op after its first run, so a reused screen does not rebuild its
        /// sprite batch, labels or dialog.
        /// </summary>
        protected bool hasLoadedContent;

        public event EventHandler<EventArgs> Cancelled;

        public StatsScreen()
        {
            IsPopup = true;
            // CancelText is copied into its label only during the first LoadContent, so changes
            // after that are not shown.
            CancelText = Resources.Stats_Cancel;
            OverlayTransparency = 0.85f;

            dialog = new StatsDialog();
            dialog.BackColor = DrawingHelper.Blue;
        }

        public override void LoadContent()
        {
            if (hasLoadedContent)
                return;
            hasLoadedContent = true;

            spriteBatch = new SpriteBatch(this.ScreenManager.GraphicsDevice);

            // Sized from the viewport once, like the rest of this setup.
            fullScreen = new Rectangle();
            fullScreen.X = 0;
            fullScreen.Y = 0;
            fullScreen.Width = Game.GraphicsDevice.Viewport.Width;
            fullScreen.Height = Game.GraphicsDevice.Viewport.Height;

            ImageLabel cancelImageLabel = new ImageLabel()
            {
                SpriteBatch = spriteBatch,
                Image = Game.Content.Load<Texture2D>("button-B"),
                Text = CancelText,
                Spacing = 5,
            };

            cancelImageLabel.Style.ForeColor = Color.White;
            cancelImageLabel.Style.Font = this.ScreenManager.DefaultFont;

            ImageLabel awardsImageLabel = new ImageLabel()
            {
                SpriteBatch = spriteBatch,
                Image = Game.Content.Load<Texture2D>("button-A"),
                Text = Resources.Stats_Awards,
                Spacing = 5,
            };

            awardsImageLabel.Style.ForeColor = Color.White;
            awardsImageLabel.Style.Font = this.ScreenManager.DefaultFont;
            awardsImageLabel.Style.Margin = new Vector4(0f, 0f, 15f, 0f);
            awardsImageLabel.Style.Visibility = 1f;
                    
            ImageLabel medalsImageLabel = new ImageLabel()
            {
                SpriteBatch = spriteBatch,
                Image = Game.Content.Load<Texture2D>("button-X"),
                Text = Resources.Stats_Medals,
                Spacing = 5,
            };

            medalsImageLabel.Style.ForeColor = Color.White;
            medalsImageLabel.Style.Font = this.ScreenManager.DefaultFont;
            medalsImageLabel.Style.Margin = new Vector4(0f, 0f, 15f, 0f);
            medalsImageLabel.Style.Visibility = 1f;

            ImageLabel statsImageLabel = new ImageLabel()
            {
                SpriteBatch = spriteBatch,
                Image = Game.Content.Load<Texture2D>("button-Y"),
                Text = Resources.Stats_General,
                Spacing = 5,
            };

            statsImageLabel.Style.ForeColor = Color.White;
            statsImageLabel.Style.Font = this.ScreenManager.DefaultFont;
            statsImageLabel.Style.Margin = new Vector4(0f, 0f, 15f, 0f);
            statsImageLabel.Style.Visibility = 1f;
            
            dialog.InputManager = ScreenManager.Current.InputManager;
            // The controlling pad is copied as of load time; a later change to ControllingPlayer
            // does not reach the dialog.
            dialog.Controller = ControllingPlayer;
            dialog.GraphicsDevice = Game.GraphicsDevice;
            dialog.SpriteBatch = spriteBatch;
            dialog.RightAlignLabels = true;
            dialog.Corner = Game.Content.Load<Texture2D>("corner-15x15");
            dialog.Blank = Game.Content.Load<Texture2D>("blank");
            dialog.Style.Visibility = 1f;
            dialog.Style.Font = this.ScreenManager.DefaultFont;
            dialog.Style.Padding = new Vector4(15f);
            dialog.Style.ForeColor = Color.White;
            dialog.Spacing = 15;
            dialog.TitleColor = Color.White;
            dialog.CancelLabel = cancelImageLabel;
            dialog.AwardsLabel = awardsImageLabel;
            dialog.MedalsLabel = medalsImageLabel;
            dialog.StatsLabel = statsImageLabel;
            dialog.ChangeTabSoundEffect = Game.Content.Load<SoundEffect>("Sounds/Menu/activate");
            Rectangle titleSafe = this.ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;
            // Width is three quarters of the title-safe width, truncated to int, and height is
            // half the safe height, e.g. a 1152 by 648 safe area gives 864 by 324.
            dialog.Style.Width = (int)(titleSafe.Width * 0.75f);
            dialog.Style.Height = titleSafe.Height / 2;
            dialog.Content = Game.Content;
            // Every property, label and sound set so far is in place before Initialize and
            // PerformLayout; the navigate sound alone is assigned afterwards.
            dialog.Initialize();
            dialog.PerformLayout();
            dialog.NavigateSoundEffect = Game.Content.Load<SoundEffect>("Sounds/Menu/navigate");
        }
        
        public override void HandleInput(GameTime gameTime, InputManager input)
        {
            // The dialog updates before the B check, so it also sees the input of the pass that
            // closes the screen.
            dialog.Update(gameTime);
            PlayerIndex player;
            // Only B is tested by this method; the A, X and Y buttons are never checked here, and
            // ControllingPlayer is left unchanged.
            if (input.IsB(ControllingPlayer, out player))
            {
                if (Cancelled != null)
                    Cancelled(this, EventArgs.Empty);
                Exit();                
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // Same overlay-then-dialog pass as the confirm popup, with a darker 0.85 default
            // overlay.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            spriteBatch.Draw(ScreenManager.Blank, fullScreen, Color.Black.WithAlpha(OverlayTransparency));
            dialog.Draw(gameTime);
            spriteBatch.End();
        }
    }
}
