/*
 * Shows a controls dialog as a popup over a darkened view and closes when the controlling player
 * presses B. Title, CancelText, BackColor and OverlayTransparency can be set after construction.
 * Of these, Title and CancelText take effect only if set before LoadContent, which copies them
 * into the dialog and its cancel label and then lays the dialog out. Later changes to those two
 * never reach the dialog. Draw fills the whole viewport with translucent black and draws the
 * dialog in the same sprite batch pass.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using dadooGames.UI;

namespace Curling09
{
    public class ControlsScreen : GameScreen
    {
        /// <summary>
        /// The color lives on the dialog, which the constructor sets to blue.
        /// </summary>
        public Color BackColor
        {
            get { return dialog.BackColor; }
            set { dialog.BackColor = value; }
        }

        public string CancelText { get; set; }
        public float OverlayTransparency { get; set; }
        public string Title { get; set; }

        SpriteBatch spriteBatch;
        ControlsDialog dialog;

        Rectangle fullScreen;

        public ControlsScreen()
        {
            IsPopup = true;
            CancelText = Resources.Controls_Cancel;
            // The overlay is drawn as black at 70% opacity.
            OverlayTransparency = .7f;
            dialog = new ControlsDialog();
            dialog.BackColor = DrawingHelper.Blue;
        }

        public override void LoadContent()
        {
            spriteBatch = new SpriteBatch(ScreenManager.GraphicsDevice);

            // The overlay covers the full viewport, not just the title-safe area.
            fullScreen = new Rectangle();
            fullScreen.X = 0;
            fullScreen.Y = 0;
            fullScreen.Width = Game.GraphicsDevice.Viewport.Width;
            fullScreen.Height = Game.GraphicsDevice.Viewport.Height;

            ImageLabel cancelLabel = new ImageLabel();
            cancelLabel.SpriteBatch = spriteBatch;
            cancelLabel.Image = Game.Content.Load<Texture2D>("button-B");
            cancelLabel.Text = CancelText;
            cancelLabel.Spacing = 5;

            cancelLabel.SpriteBatch = spriteBatch;
            cancelLabel.Style.ForeColor = Color.White;
            cancelLabel.Style.Font = ScreenManager.DefaultFont;

            // TitleColor below takes the BackColor, blue unless set beforehand.
            dialog.Content = Game.Content;
            dialog.Title = Title;
            dialog.TitleColor = BackColor;
            dialog.GraphicsDevice = Game.GraphicsDevice;
            dialog.SpriteBatch = spriteBatch;
            dialog.Controller = ControllingPlayer;
            dialog.RightAlignLabels = true;
            dialog.Corner = Game.Content.Load<Texture2D>("corner-15x15");
            dialog.Blank = Game.Content.Load<Texture2D>("blank");

            dialog.Style.Visibility = 1;
            dialog.Style.Font = ScreenManager.DefaultFont;
            dialog.Style.Padding = new Vector4(15);
            dialog.Style.ForeColor = Color.White;
            dialog.Spacing = 15;
            dialog.CancelLabel = cancelLabel;

            dialog.LoadContent();
            dialog.PerformLayout();
        }

        public override void HandleInput(GameTime gameTime, InputManager input)
        {
            PlayerIndex player;
            // Only the controlling player's B press closes the screen.
            if (input.IsB(ControllingPlayer, out player))
                this.Exit();
        }

        public override void Draw(GameTime gameTime)
        {
            // NonPremultiplied is needed because WithAlpha produces straight-alpha colors for the
            // overlay.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            spriteBatch.Draw(
                ScreenManager.Blank,
                fullScreen,
                Color.Black.WithAlpha(OverlayTransparency));
            // The dialog was given this same sprite batch in LoadContent, so it draws inside this
            // Begin/End pair.
            dialog.Draw(gameTime);
            spriteBatch.End();
        }
    }
}
