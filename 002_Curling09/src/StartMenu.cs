/*
 * Draws each start-menu item as text whose alpha pulses between 0.25 and 1, with no background.
 */
namespace Curling09 {
    using dadooGames.UI;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;

    public class StartMenu : MenuBase {
        float totalSeconds;

        public SpriteBatch SpriteBatch { get; set; }

        protected override void DrawBackground(Rectangle bounds) {}

        protected override void DrawItem(MenuItem<string> item, Style style, Rectangle bounds, bool selected) {
            // Time advances once per item drawn, so more items make the pulse faster. Wrapping at
            // 100 keeps the float small.
            totalSeconds += (float)DrawTime.ElapsedGameTime.TotalSeconds;
            if (totalSeconds > 100) {
                totalSeconds -= 100;
            }

            // A sine at 4 radians per accumulated second is mapped to 0..1, then onto 0.25..1.
            float alpha = (float)(System.Math.Sin(totalSeconds * 4) + 1) / 2;
            alpha = 0.25f + alpha * 0.75f;

            Color color = style.ForeColor.WithAlpha(Style.Visibility * alpha);

            Vector2 position = new Vector2();
            position.X = bounds.X + (int)style.Padding.X;
            position.Y = bounds.Y + (int)style.Padding.Y;

            SpriteBatch.DrawString(style.Font, item.Value, position, color);
        }
    }
}
