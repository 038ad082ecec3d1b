/*
 * Popup that darkens the viewport and shows a message in a TextDialog; it does not accept input.
 * The constructor creates the dialog with the message, so BackColor, the alignments and
 * ShrinkToFit can be set before loading. Title, in contrast, is copied in only at LoadContent.
 * LoadContent styles a dialog 330 wide, lets subclasses add labels through AddLabels, then lays
 * the dialog out. Draw paints the black overlay and the dialog in one sprite batch pass.
 */
using dadooGames.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Curling09
{
    public class TextScreen : GameScreen
    {
        private TextDialog dialog;

        private SpriteBatch spriteBatch;

        private Rectangle fullScreen;

        public Color BackColor
        {
            get { return dialog.BackColor; }
            set { dialog.BackColor = value; }
        }

        public AlignmentX HorizontalAligment
        {
            get { return dialog.HorizontalAligment; }
            set { dialog.HorizontalAligment = value; }
        }

        public AlignmentY VerticalAligment
        {
            get { return dialog.VerticalAligment; }
            set { dialog.VerticalAligment = value; }
        }       

        /// <summary>
        /// Lets subclasses draw with the same sprite batch. It is null until LoadContent runs.
        /// </summary>
        protected SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }

        public float OverlayTransparency
        {
            get;
            set;
        }

        public string Title
        {
            get;
            set;
        }

        public bool ShrinkToFit
        {
            get { return dialog.ShrinkToFit; }
            set { dialog.ShrinkToFit = value; }
        }

        public TextScreen(string message)
        {
            IsPopup = true;
            AcceptsInput = false;
            // A black overlay at 0.7 alpha lets 30 percent of the scene behind show through.
            OverlayTransparency = 0.7f;

            dialog = new TextDialog();
            dialog.BackColor = DrawingHelper.Blue;
            dialog.Text = message;            
        }

        public override void LoadContent()
        {
            spriteBatch = new SpriteBatch(this.ScreenManager.GraphicsDevice);

            fullScreen = new Rectangle(
                0, 0,
                Game.GraphicsDevice.Viewport.Width,
                Game.GraphicsDevice.Viewport.Height);

            dialog.Title = Title;
            // The title takes the back color as it stands at load time, so a later BackColor
            // change does not recolor the title.
            dialog.TitleColor = BackColor;
            dialog.GraphicsDevice = Game.GraphicsDevice;
            dialog.SpriteBatch = spriteBatch;
            dialog.Controller = ControllingPlayer;
            dialog.RightAlignLabels = true;
            dialog.Corner = Game.Content.Load<Texture2D>("corner-10x10");
            dialog.Blank = Game.Content.Load<Texture2D>("blank");
            dialog.Style.Visibility = 1.0f;
            dialog.Style.Font = ScreenManager.DefaultFont;
            dialog.Style.Padding = new Vector4(10);
            dialog.Style.ForeColor = Color.White;
            dialog.Spacing = 1;

            dialog.Style.Width = 330;

            // AddLabels runs before PerformLayout, so any labels a subclass adds are laid out
            // together with the message.
            AddLabels(dialog);
            dialog.PerformLayout();
        }

        public override void UnloadContent()
        {
            spriteBatch.Dispose();
        }

        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            spriteBatch.Draw(this.ScreenManager.Blank, fullScreen, Color.Black.WithAlpha(OverlayTransparency));
            
            dialog.Draw(gameTime);
            spriteBatch.End();
        }        

        /// <summary>
        /// This method is empty by default, so the screen shows no labels unless a subclass adds
        /// them to the dialog passed in.
        /// </summary>
        protected virtual void AddLabels(ContentDialogBase dialog)
        {            
        }
    }
}
