/*
 * Draws each pause menu item's text at the style's padding offset. A selected item also gets a
 * white rounded box behind it, built from the corner and blank textures. Everything is faded by
 * the menu's Style.Visibility and skipped entirely at zero.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using dadooGames.UI;

namespace Curling09
{
  public class PauseMenu : MenuBase
  {
    Texture2D blank;
    Texture2D itemCorner;

    public SpriteBatch SpriteBatch { get; set; }

    public override void LoadContent()
    {
      blank = Content.Load<Texture2D>("blank");
      itemCorner = Content.Load<Texture2D>("corner-10x10");
    }

    protected override void DrawItem(MenuItem<string> item, Style style, Rectangle bounds, bool selected)
    {
      if (Style.Visibility > 0)
      {
        if (selected)
        {
          DrawingHelper.DrawRectangle(bounds, Color.White.WithAlpha(Style.Visibility), itemCorner, blank, SpriteBatch);
        }

        Color color = style.ForeColor.WithAlpha(Style.Visibility);
        Color disabled = Color.LightGray.WithAlpha(Style.Visibility);
        Vector2 textPosition = new Vector2();
        textPosition.X = bounds.X + (int)style.Padding.X;
        textPosition.Y = bounds.Y + (int)style.Padding.Y;
        // A selected item keeps the normal colour even when it is disabled; only unselected
        // disabled items turn light grey.
        SpriteBatch.DrawString(
          style.Font,
          item.Value,
          textPosition,
          (selected || item.Enabled) ? color : disabled);
      }
    }
  }
}
