/*
 * Shows an image in a popup dialog over a dimmed full-screen backdrop. The constructor creates the
 * dialog, so the forwarding properties can be set right away, while LoadContent sizes the backdrop
 * from the viewport and configures the dialog; Title is copied only there, so it must be set
 * before loading. Subclasses add labels through AddLabels, which runs before the dialog lays
 * itself out. Draw paints the overlay and then the dialog in one sprite batch.
 */
using dadooGames.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace Curling09
{
    public class ImageScreen : GameScreen
    {
        private ImageDialog dialog;
        private SpriteBatch spriteBatch;
        private Rectangle fullScreen;

        public Color BackColor { get { return dialog.BackColor; } set { dialog.BackColor = value; } }
        public AlignmentX HorizontalAligment { get { return dialog.HorizontalAligment; } set { dialog.HorizontalAligment = value; } }
        public AlignmentY VerticalAligment { get { return dialog.VerticalAligment; } set { dialog.VerticalAligment = value; } }

        protected SpriteBatch SpriteBatch { get { return spriteBatch; } }
        public float OverlayTransparency { get; set; }
        public string Title { get; set; }
        public bool ShrinkToFit { get { return dialog.ShrinkToFit; } set { dialog.ShrinkToFit = value; } }

        public ImageScreen(Texture2D image)
        {
            this.IsPopup = true;
            this.AcceptsInput = false;
            OverlayTransparency = 0.7f;
            dialog = new ImageDialog();
            dialog.BackColor = DrawingHelper.Blue;
            dialog.Image = image;
        }

        public override void LoadContent()
        {
            spriteBatch = new SpriteBatch(ScreenManager.GraphicsDevice);

            fullScreen = new Rectangle();
            fullScreen.X = 0;
            fullScreen.Y = 0;
            fullScreen.Width = Game.GraphicsDevice.Viewport.Width;
            fullScreen.Height = Game.GraphicsDevice.Viewport.Height;
            dialog.Title = Title;
            // Forced on here, overriding any ShrinkToFit value set before loading.
            dialog.ShrinkToFit = true;
            // The title is drawn in the dialog's back color.
            dialog.TitleColor = BackColor;

            dialog.GraphicsDevice = Game.GraphicsDevice;
            dialog.SpriteBatch = spriteBatch;
            dialog.Controller = ControllingPlayer;
            dialog.RightAlignLabels = true;
            dialog.Corner = Game.Content.Load<Texture2D>("corner-15x15");
            dialog.Blank = Game.Content.Load<Texture2D>("blank");
            dialog.Style.Visibility = 1;
            dialog.Style.Font = ScreenManager.DefaultFont;
            dialog.Style.Padding = new Vector4(15, 15, 15, 15);
            dialog.Style.ForeColor = Color.White;
            dialog.Spacing = 15;

            var titleSafeArea = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;

            // The dialog is half as wide as the title-safe area.
            dialog.Style.Width = titleSafeArea.Width / 2;
            // Labels must be added before PerformLayout so they are included in the layout.
            AddLabels(dialog);
            dialog.PerformLayout();
        }

        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            // Darkens the screen behind the dialog; at the default 0.7 the black is 70% opaque.
            spriteBatch.Draw(ScreenManager.Blank, fullScreen, Color.Black.WithAlpha(OverlayTransparency));
            dialog.Draw(gameTime);
            spriteBatch.End();
        }

        /// <summary>
        /// Empty hook; override it to add labels to the dialog before layout.
        /// </summary>
        protected virtual void AddLabels(ContentDialogBase dialog)
        {
        }
    }
}
