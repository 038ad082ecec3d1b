using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace dadooGames.UI
{
    /// <summary>
    /// A dialog that shows a picture, scaled down to the box's width where it is wider, and centred
    /// in the content area.
    /// </summary>
    public class ImageDialog : ContentDialogBase
    {
        private Vector2 contentPosition;

        public Texture2D Image { get; set; }

        protected override float SetMaximumContentWidth(float width)
        {
            Vector2 size = FitToWidth(Image, width);
            ContentWidth = size.X;
            return size.Y;
        }

        protected override void SetContentPosition(Vector2 contentPosition)
        {
            this.contentPosition = contentPosition;
        }

        protected override void DrawContent(GameTime gameTime)
        {
            if (Image == null)
                return;
            float width = Bounds.Width - Style.Padding.X - Style.Padding.Z;
            Vector2 size = FitToWidth(Image, width);
            Rectangle destination = new Rectangle(
                (int)(contentPosition.X + (width - size.X) / 2f),
                (int)(contentPosition.Y + (ContentHeight - size.Y) / 2f),
                (int)size.X,
                (int)size.Y);
            SpriteBatch.Draw(Image, destination, Fade(Color.White));
        }

        /// <summary>
        /// The size of the image scaled down, keeping its shape, to be at most width wide; nothing
        /// for no image.
        /// </summary>
        protected static Vector2 FitToWidth(Texture2D image, float width)
        {
            if (image == null)
                return Vector2.Zero;
            float scale = Math.Min(1f, width / image.Width);
            return new Vector2(image.Width * scale, image.Height * scale);
        }
    }
}
