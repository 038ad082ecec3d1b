/*
 * A single-select list drawn as text with '<' and '>' arrows. The rounded background and the
 * arrows appear only while Enabled, and the item text switches between EnabledForeColor and
 * Style.ForeColor on the same flag.
 */
using dadooGames;
using dadooGames.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace Curling09
{
	public class TextSingleSelectList<T> : SingleSelectListBase<T>
	{
		private const string leftText = "<";
		private const string rightText = ">";
		private Texture2D corner;
		private Texture2D blank;

		public SpriteBatch SpriteBatch
		{
			get;
			set;
		}

		public Color EnabledBackColor
		{
			get;
			set;
		}

		public Color EnabledForeColor
		{
			get;
			set;
		}

		public override void LoadContent()
		{
			blank = Content.Load<Texture2D>("blank");
			corner = Content.Load<Texture2D>("corner-10x10");

			this.NavigationPadding = 10;
			// Style.Font must be set before LoadContent; the navigation area is sized from the '<'
			// glyph.
			this.NavigationSize = Style.Font.MeasureString(leftText);
		}

		protected override void DrawBackground(Rectangle bounds)
		{
			if (Enabled)
				DrawingHelper.DrawRectangle(
					bounds,
					EnabledBackColor.WithAlpha(Style.Visibility),
					corner,
					blank,
					SpriteBatch);
		}

		protected override void DrawNavigation(bool isLeft, Vector2 position)
		{
			if (Enabled)
				SpriteBatch.DrawString(Style.Font, isLeft ? leftText : rightText, position, EnabledForeColor);
		}

		protected override void DrawListItem(ListItem<T> item, Vector2 position)
		{
			// A disabled list still draws the selected text, only without arrows or background.
			SpriteBatch.DrawString(Style.Font, item.Text, position, Enabled ? EnabledForeColor : Style.ForeColor);
		}
	}
}
