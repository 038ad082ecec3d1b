/*
 * Draws a menu of string items with rounded rectangles on a sprite batch: a translucent black
 * background, a white highlight behind the selected item, and the item text. Everything fades with
 * the menu's Style.Visibility. Nothing is drawn at 0, and each alpha scales with that value. The
 * caller supplies SpriteBatch, and the menu never begins or ends it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using dadooGames.UI;

namespace Curling09
{
    public class MainMenu : MenuBase<string>
    {
        public SpriteBatch SpriteBatch { get; set; }

        private Texture2D blank;
        private Texture2D itemCorner;
        private Texture2D backgroundCorner;

        public override void LoadContent()
        {
            blank = Content.Load<Texture2D>("blank");
            itemCorner = Content.Load<Texture2D>("corner-15x15");
            backgroundCorner = Content.Load<Texture2D>("corner-10x10");
        }

        protected override void DrawBackground(Rectangle bounds)
        {
            // The background is half as opaque as the visibility, so at visibility 1 it is black
            // at alpha 0.5.
            if (Style.Visibility > 0)
            {
                DrawingHelper.DrawRectangle(
                    bounds,
                    Color.Black.WithAlpha(Style.Visibility * .5f),
                    backgroundCorner,
                    blank,
                    SpriteBatch);
            }
        }

        protected override void DrawItem(MenuItem<string> item, Style style, Rectangle bounds, bool selected)
        {
            // The gate and the alphas use the menu's own Style, not the item style passed in.
            if (Style.Visibility > 0)
            {
                if (selected)
                    DrawingHelper.DrawRectangle(
                        bounds,
                        Color.White.WithAlpha(Style.Visibility),
                        itemCorner,
                        blank,
                        SpriteBatch);

                Color fore = style.ForeColor.WithAlpha(Style.Visibility);
                Color disabled = Color.LightGray.WithAlpha(Style.Visibility);
                Vector2 location = new Vector2();
                // Padding is truncated to whole pixels, so a padding of 15.7 places the text 15
                // pixels in.
                location.X = bounds.X + (int)style.Padding.X;
                location.Y = bounds.Y + (int)style.Padding.Y;
                // The selected item, or any enabled item, uses the style's fore color; a disabled
                // item that is not selected is drawn light gray.
                SpriteBatch.DrawString( 
                    style.Font, 
                    item.Value, 
                    location,
                    (selected || item.Enabled) ? fore : disabled,
                    0f,
                    Vector2.Zero,
                    1f,
                    SpriteEffects.None,
                    0f);
            }
        }
    }
}
