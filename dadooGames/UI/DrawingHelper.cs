using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace dadooGames.UI
{
    /// <summary>
    /// The colours and rounded boxes the screens draw with.
    /// </summary>
    public static class DrawingHelper
    {
        public static readonly Color Blue = new Color(32, 112, 192);

        public static readonly Color Green = new Color(80, 168, 48);

        public static readonly Color Orange = new Color(240, 128, 24);

        /// <summary>
        /// Fills bounds with color, rounding its corners with the corner texture (the top-left
        /// corner, mirrored for the other three) and filling the rest with the blank texture. The
        /// pieces don't overlap, so a translucent colour comes out even. The corners shrink to fit a
        /// box smaller than two of them.
        /// </summary>
        public static void DrawRectangle(Rectangle bounds, Color color, Texture2D corner, Texture2D blank, SpriteBatch spriteBatch)
        {
            if (bounds.Width <= 0 || bounds.Height <= 0)
                return;

            int cornerWidth = System.Math.Min(corner.Width, bounds.Width / 2);
            int cornerHeight = System.Math.Min(corner.Height, bounds.Height / 2);
            int right = bounds.Right - cornerWidth;
            int bottom = bounds.Bottom - cornerHeight;

            DrawCorner(spriteBatch, corner, bounds.X, bounds.Y, cornerWidth, cornerHeight, color, SpriteEffects.None);
            DrawCorner(spriteBatch, corner, right, bounds.Y, cornerWidth, cornerHeight, color, SpriteEffects.FlipHorizontally);
            DrawCorner(spriteBatch, corner, bounds.X, bottom, cornerWidth, cornerHeight, color, SpriteEffects.FlipVertically);
            DrawCorner(spriteBatch, corner, right, bottom, cornerWidth, cornerHeight, color,
                SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically);

            // The middle column runs the full height; the two side strips fill between the corners.
            spriteBatch.Draw(blank, new Rectangle(bounds.X + cornerWidth, bounds.Y, right - bounds.X - cornerWidth, bounds.Height), color);
            spriteBatch.Draw(blank, new Rectangle(bounds.X, bounds.Y + cornerHeight, cornerWidth, bottom - bounds.Y - cornerHeight), color);
            spriteBatch.Draw(blank, new Rectangle(right, bounds.Y + cornerHeight, cornerWidth, bottom - bounds.Y - cornerHeight), color);
        }

        private static void DrawCorner(SpriteBatch spriteBatch, Texture2D corner, int x, int y, int width, int height, Color color, SpriteEffects effects)
        {
            spriteBatch.Draw(corner, new Rectangle(x, y, width, height), null, color, 0f, Vector2.Zero, effects, 0f);
        }
    }
}
