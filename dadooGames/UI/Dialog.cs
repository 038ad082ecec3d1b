using Curling09;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace dadooGames.UI
{
    /// <summary>
    /// A rounded box in the back colour, of the style's width and height, centred in the title-safe
    /// area. It draws with the sprite batch the screen has begun.
    /// </summary>
    public class Dialog
    {
        public Dialog()
        {
            Style = new Style();
        }

        public Color BackColor { get; set; }

        /// <summary>
        /// The white texture the box is filled with.
        /// </summary>
        public Texture2D Blank { get; set; }

        /// <summary>
        /// The rounded top-left corner of the box; the other corners mirror it.
        /// </summary>
        public Texture2D Corner { get; set; }

        public GraphicsDevice GraphicsDevice { get; set; }

        public SpriteBatch SpriteBatch { get; set; }

        public Style Style { get; private set; }

        /// <summary>
        /// The box as of the last layout.
        /// </summary>
        public Rectangle Bounds { get; protected set; }

        public virtual void PerformLayout()
        {
            Bounds = Centered(Style.Width.GetValueOrDefault(), Style.Height.GetValueOrDefault());
        }

        public virtual void Draw(GameTime gameTime)
        {
            if (Style.Visibility > 0f)
                DrawingHelper.DrawRectangle(Bounds, Fade(BackColor), Corner, Blank, SpriteBatch);
        }

        /// <summary>
        /// A box of the given size in the middle of the title-safe area.
        /// </summary>
        protected Rectangle Centered(int width, int height)
        {
            Rectangle area = GraphicsDevice.Viewport.TitleSafeArea;
            return new Rectangle(area.X + (area.Width - width) / 2, area.Y + (area.Height - height) / 2, width, height);
        }

        /// <summary>
        /// The colour faded by the dialog's visibility, keeping its own opacity.
        /// </summary>
        protected Color Fade(Color color)
        {
            return color.WithAlpha(color.A / 255f * Style.Visibility);
        }
    }
}
