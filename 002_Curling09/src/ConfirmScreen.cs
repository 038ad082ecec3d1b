/*
 * Shows a popup over whatever screen lies beneath, dims the rest of the viewport, and reports the
 * player's choice through the Accepted or Cancelled event. The constructor fixes the message and
 * default texts. LoadContent builds the dialog and its A and B button labels from those settings,
 * HandleInput watches those two buttons, and Draw paints the overlay and then the dialog in one
 * sprite batch. Title, AcceptText and CancelText are read only in LoadContent, so they must be set
 * before the screen loads.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using dadooGames.UI;

namespace Curling09
{
    public class ConfirmScreen : GameScreen
    {
        /// <summary>
        /// Reads and writes straight through to the dialog, so unlike the text properties it takes
        /// effect at any time; LoadContent also copies it into the title colour once.
        /// </summary>
        public Color BackColor
        {
            get { return dialog.BackColor; }
            set { dialog.BackColor = value; }
        }

        public string AcceptText { get; set; }
        public string CancelText { get; set; }
        /// <summary>
        /// Alpha given to the black full-screen overlay in Draw; defaults to 0.7.
        /// </summary>
        public float OverlayTransparency { get; set; }
        public string Title { get; set; }
        private SpriteBatch spriteBatch;
        private ConfirmDialog dialog;
        private Rectangle fullScreen;

        public event EventHandler<EventArgs> Accepted;
        public event EventHandler<EventArgs> Cancelled;

        public ConfirmScreen(string message)
        {
            IsPopup = true;
            AcceptText = Resources.Confirm_Accept;
            CancelText = Resources.Confirm_Cancel;
            OverlayTransparency = 0.7f;

            dialog = new ConfirmDialog();
            dialog.BackColor = DrawingHelper.Blue;
            dialog.Text = message;
        }

        public override void LoadContent()
        {
            spriteBatch = new SpriteBatch(this.ScreenManager.GraphicsDevice);

            // Captured once from the viewport, so the overlay keeps the size the viewport had at
            // load time.
            fullScreen = new Rectangle();
            fullScreen.X = 0;
            fullScreen.Y = 0;
            fullScreen.Width = Game.GraphicsDevice.Viewport.Width;
            fullScreen.Height = Game.GraphicsDevice.Viewport.Height;

            ImageLabel acceptImageLabel = new ImageLabel()
            {
                SpriteBatch = spriteBatch,
                Image = Game.Content.Load<Texture2D>("button-A"),
                Text = AcceptText,
                Spacing = 5,
            };

            acceptImageLabel.Style.ForeColor = Color.White;
            acceptImageLabel.Style.Font = this.ScreenManager.DefaultFont;
            acceptImageLabel.Style.Margin = new Vector4(0f, 0f, 15f, 0f);

            ImageLabel cancelImageLabel = new ImageLabel()
            {
                SpriteBatch = spriteBatch,
                Image = Game.Content.Load<Texture2D>("button-B"),
                Text = CancelText,
                Spacing = 5,
            };

            cancelImageLabel.Style.ForeColor = Color.White;
            cancelImageLabel.Style.Font = this.ScreenManager.DefaultFont;

            dialog.Title = Title;
            dialog.TitleColor = BackColor;

            dialog.GraphicsDevice = Game.GraphicsDevice;
            dialog.SpriteBatch = spriteBatch;
            dialog.Controller = ControllingPlayer;
            dialog.RightAlignLabels = true;
            dialog.Corner = Game.Content.Load<Texture2D>("corner-15x15");
            dialog.Blank = Game.Content.Load<Texture2D>("blank");
            dialog.Style.Visibility = 1f;
            dialog.Style.Font = this.ScreenManager.DefaultFont;
            dialog.Style.Padding = new Vector4(15f);
            dialog.Style.ForeColor = Color.White;
            dialog.Spacing = 15;
            dialog.AcceptLabel = acceptImageLabel;
            dialog.CancelLabel = cancelImageLabel;

            Rectangle titleSafe = this.ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;
            // Dialog width is half the title-safe width by integer division, e.g. a 1152-pixel
            // safe area gives 576.
            dialog.Style.Width = titleSafe.Width / 2;
            dialog.PerformLayout();
        }

        public override void HandleInput(GameTime gameTime, InputManager input)
        {
            PlayerIndex player;
            // B is tested first, so if both buttons register in the same pass the choice is
            // cancel; the out parameter names the pad that pressed, which becomes
            // ControllingPlayer.
            if (input.IsB(ControllingPlayer, out player))
            {
                ControllingPlayer = player;
                // Listeners hear the result before Exit is called.
                if (Cancelled != null)
                    Cancelled(this, EventArgs.Empty);
                Exit();
            }
            else if (input.IsA(ControllingPlayer, out player))
            {
                ControllingPlayer = player;
                if (Accepted != null)
                    Accepted(this, EventArgs.Empty);
                Exit();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // Immediate sorting keeps the overlay beneath the dialog in draw order, and
            // NonPremultiplied blending treats the overlay colour's alpha as straight alpha.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            spriteBatch.Draw(ScreenManager.Blank, fullScreen, Color.Black.WithAlpha(OverlayTransparency));
            dialog.Draw(gameTime);
            spriteBatch.End();
        }
    }
}
