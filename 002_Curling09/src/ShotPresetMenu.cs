/*
 * A menu whose items each carry a ShotPreset in their Tag, so the current selection maps straight
 * back to a shot. Items are drawn like the pause menu: a white rounded box behind the selected
 * item, and text at the padding offset. Unselected disabled items are shown in light grey. All
 * drawing is faded by the menu's Style.Visibility.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using dadooGames.UI;

namespace Curling09
{
  public class ShotPresetMenu : MenuBase
  {
    Texture2D blank;
    Texture2D itemCorner;

    public ShotPreset SelectedShot
    {
      get
      {
        ShotPreset selected = null;
        MenuItem<string> item = SelectedItem;
        if (item != null)
        {
          // The as cast yields null for an item tagged with anything other than a ShotPreset, just
          // as when nothing is selected.
          selected = item.Tag as ShotPreset;
        }
        return selected;
      }
    }
    public SpriteBatch SpriteBatch { get; set; }

    public override void LoadContent()
    {
      blank = Content.Load<Texture2D>("blank");
      itemCorner = Content.Load<Texture2D>("corner-10x10");
    }

    public void AddItem(string text, ShotPreset shot)
    {
      var item = new MenuItem();
      item.Value = text;
      item.Tag = shot;
      AddItem(item);
    }

    protected override void DrawItem(MenuItem<string> item, Style style, Rectangle bounds, bool selected)
    {
      // The fade uses the menu-wide Style, not the per-item style argument, so all items appear
      // and disappear together.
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
        SpriteBatch.DrawString(
          style.Font,
          item.Value,
          textPosition,
          (selected || item.Enabled) ? color : disabled);
      }
    }
  }
}
