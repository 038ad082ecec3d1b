/*
 * Menu of two match types whose selected index maps to the MatchType enum. LoadContent adds the
 * items, and DrawItem draws each one with an optional highlight.
 */
using dadooGames.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Curling09
{
	public class MatchTypeMenu : MenuBase
	{
		private Texture2D blank;
		private Texture2D itemCorner;

		public MatchType MatchType
		{
			get
			{
				// Index 0 is Traditional, and any other index is Skins.
				if (SelectedIndex == 0)
					return Curling09.MatchType.Traditional;

				return Curling09.MatchType.Skins;
			}
			set
			{
				// Values other than these two leave the selection unchanged.
				switch (value)
				{
					case Curling09.MatchType.Traditional:
						SelectedIndex = 0;
						break;

					case Curling09.MatchType.Skins:
						SelectedIndex = 1;
						break;
				}
			}
		}

		public SpriteBatch SpriteBatch { get; set; }

		public override void LoadContent()
		{
			blank = Content.Load<Texture2D>("blank");
			itemCorner = Content.Load<Texture2D>("corner-10x10");

			// Items must be added in this order to match the indexes MatchType uses.
			AddItem(new MenuItem() { Value = Resources.Menu_Main_Traditional });
			AddItem(new MenuItem() { Value = Resources.Menu_Main_Skins });
		}

		protected override void DrawItem(MenuItem<string> item, Style style, Rectangle bounds, bool selected)
		{
			// Nothing is drawn while the visibility is 0 or below; the visibility also sets the
			// alpha of every color used.
			if (Style.Visibility > 0)
			{
				if (selected)
				{
					DrawingHelper.DrawRectangle(bounds,
						Color.White.WithAlpha(Style.Visibility),
						itemCorner, blank,
						SpriteBatch);
				}

				Color color = style.ForeColor.WithAlpha(Style.Visibility);
				Color disableColor = Color.LightGray.WithAlpha(Style.Visibility);

				Vector2 location;
				location.X = bounds.X + (int)style.Padding.X;
				location.Y = bounds.Y + (int)style.Padding.Y;

				// A selected item uses the normal color even when it is disabled.
				SpriteBatch.DrawString(
					style.Font,
					item.Value,
					location,
					selected || item.Enabled ? color : disableColor,
					0f,
					Vector2.Zero,
					1f,
					SpriteEffects.None,
					0f);
			}
		}
	}
}
