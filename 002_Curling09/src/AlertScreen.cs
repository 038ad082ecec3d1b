using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using dadooGames.UI;

namespace Curling09
{
    /// <summary>
    /// A screen that shows the user a message and gives them the ability to dismiss the message.
    /// </summary>
    public class AlertScreen : GameScreen
    {
        /// <summary>
        /// Occurs when the user dismisses the message.
        /// </summary>
        public event EventHandler<EventArgs> Dismissed;

        /// <summary>
        /// Gets or sets the text notifies the user how to dismiss the message.
        /// </summary>
        /// <value>The dismiss text.</value>
        public string DismissText { get; set; }

        /// <summary>
        /// The dialog that shows the message to the user
        /// </summary>
        AlertDialog dialog;

        /// <summary>
        /// Gets or sets the back color of the background and title of the message dialog.
        /// </summary>
        /// <value>The color of the back.</value>
        public Color BackColor
        {
            get { return this.dialog.BackColor; }
            set { this.dialog.BackColor = value; }
        }

        /// <summary>
        /// Gets or sets the overlay transparency used to tint screen of the content.
        /// </summary>
        /// <value>The overlay transparency.</value>
        public float OverlayTransparency { get; set; }

        /// <summary>
        /// The sprite batch
        /// </summary>
        SpriteBatch spriteBatch;

        /// <summary>
        /// The boundaries of the full screen space
        /// </summary>
        Rectangle fullScreen;

        /// <summary>
        /// Gets or sets the title of the screen.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the dialog should shrink if the content is smaller.
        /// </summary>
        /// <value><c>true</c> if [shrink to fit]; otherwise, <c>false</c>.</value>
        public bool ShrinkToFit
        {
            get { return dialog.ShrinkToFit; }
            set { dialog.ShrinkToFit = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AlertScreen"/> class.
        /// </summary>
        public AlertScreen(string message)
        {
            // As a popup, this screen draws over the screen underneath it instead of replacing it.
            this.IsPopup = true;

            this.DismissText = Resources.Alert_Dismiss;
            // An overlay of 0.7 means the content behind the dialog is dimmed with black at 70%
            // opacity.
            this.OverlayTransparency = 0.7f;

            // Create the dialog
            this.dialog = new AlertDialog();
            this.dialog.BackColor = DrawingHelper.Blue;
            this.dialog.Text = message;
        }

        /// <summary>
        /// Loads the content and sets up the dialog.
        /// </summary>
        public override void LoadContent()
        {
            this.spriteBatch = new SpriteBatch(this.ScreenManager.GraphicsDevice);

            // The overlay rectangle covers the whole viewport, not just the title safe area, so
            // the dimming reaches the edges of the screen.
            this.fullScreen = new Rectangle();
            this.fullScreen.X = 0;
            this.fullScreen.Y = 0;
            this.fullScreen.Width = this.Game.GraphicsDevice.Viewport.Width;
            this.fullScreen.Height = this.Game.GraphicsDevice.Viewport.Height;
            
            var acceptLabel = new ImageLabel();
            acceptLabel.SpriteBatch = this.spriteBatch;
            acceptLabel.Image = this.Game.Content.Load<Texture2D>("button-A");
            // DismissText is read here at load time, so it must be set before the screen is
            // loaded; changing it later has no effect on the label.
            acceptLabel.Text = DismissText;
            acceptLabel.Spacing = 5;
            acceptLabel.SpriteBatch = this.spriteBatch;
            acceptLabel.Style.ForeColor = Color.White;
            acceptLabel.Style.Font = this.ScreenManager.DefaultFont;
            acceptLabel.Style.Margin = new Vector4(0f, 0f, 15f, 0f);

            // Setup the dialog
            this.dialog.Title = this.Title;
            // The title uses the dialog's back color, so BackColor has to be assigned before
            // loading for the title to match.
            this.dialog.TitleColor = BackColor;
            this.dialog.GraphicsDevice = this.Game.GraphicsDevice;
            this.dialog.SpriteBatch = this.spriteBatch;
            this.dialog.Controller = this.ControllingPlayer;
            this.dialog.RightAlignLabels = true;
            this.dialog.Corner = this.Game.Content.Load<Texture2D>("corner-15x15");
            this.dialog.Blank = this.Game.Content.Load<Texture2D>("blank");
            this.dialog.Style.Visibility = 1.0f;
            this.dialog.Style.Font = this.ScreenManager.DefaultFont;
            this.dialog.Style.Padding = new Vector4(15f);
            this.dialog.Style.ForeColor = Color.White;
            this.dialog.Spacing = 15;
            this.dialog.AcceptLabel = acceptLabel;

            var safeArea = this.ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;
            // The dialog is half as wide as the title safe area. Its width has to be set before
            // PerformLayout, which arranges the dialog at that width.
            this.dialog.Style.Width = safeArea.Width / 2;
            
            this.dialog.PerformLayout();
        }

        /// <summary>
        /// Check if the users selected a selection and then dismiss the screen.
        /// </summary>
        /// <param name="input">Manager with info about users current inputs.</param>
        public override void HandleInput(GameTime gameTime, InputManager input)
        {
            PlayerIndex playerIndex;

            // Both A and B dismiss the alert. The player who pressed the button becomes the
            // controlling player.
            if (input.IsA(this.ControllingPlayer, out playerIndex) || input.IsB(this.ControllingPlayer, out playerIndex))
            {
                this.ControllingPlayer = playerIndex;

                // Dismissed is raised before Exit, so handlers run while this screen is still
                // present.
                if (this.Dismissed != null)
                {
                    this.Dismissed(this, EventArgs.Empty);
                }

                this.Exit();
            }
        }

        /// <summary>
        /// Draws the overlay and the message dialog.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public override void Draw(GameTime gameTime)
        {
            // Immediate sort mode draws sprites in call order, so the overlay is drawn before the
            // dialog and the dialog appears on top of it.
            this.spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);

            this.spriteBatch.Draw(this.ScreenManager.Blank, this.fullScreen, Color.Black.WithAlpha(this.OverlayTransparency));

            this.dialog.Draw(gameTime);

            this.spriteBatch.End();
        }
    }
}
