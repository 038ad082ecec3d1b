/*
 * Offers the three skill levels as a menu and maps the selected index straight to SkillLevel, so
 * the order items are added fixes what each index means. Items are drawn with the SpriteBatch set
 * from outside, which must be set before drawing, and fade with Style.Visibility.
 */
using Curling09.AI;
using dadooGames.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Curling09
{
	public class SkillLevelMenu : MenuBase
	{
		private Texture2D blank;
		private Texture2D itemCorner;

		/// <summary>
		/// Indices follow the SkillLevel values, Novice to Expert, in the order the items are added
		/// in LoadContent.
		/// </summary>
		public SkillLevel SkillLevel
		{
			get { return (SkillLevel)SelectedIndex; }
			set { SelectedIndex = (int)value; }
		}

		public SpriteBatch SpriteBatch { get; set; }

		public override void LoadContent()
		{
			blank = Content.Load<Texture2D>("blank");
			itemCorner = Content.Load<Texture2D>("corner-10x10");

			AddItem(new MenuItem() { Value = Resources.SkillLevel_Novice });
			AddItem(new MenuItem() { Value = Resources.SkillLevel_Intermediate });
			AddItem(new MenuItem() { Value = Resources.SkillLevel_Expert });
		}

		protected override void DrawItem(MenuItem<string> item, Style style, Rectangle bounds, bool selected)
		{
			// At zero visibility nothing is drawn, not even the selection box.
			if (Style.Visibility > 0)
			{
				if (selected)
				{
					// The selected item gets a white box, drawn with the corner texture, beneath
					// its text.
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

				// A disabled item keeps the fore colour while selected; otherwise it is drawn
				// light grey.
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
