/*
 * Grid of medal cells built from the primary player's match event counts. The constructor fills
 * one entry per medal type, and LoadContent loads the medal sprite sheet and the rounded-rectangle
 * textures. The table base then calls the measure and draw overrides for each cell. Medals with a
 * zero count show no number and are dimmed unless selected, and changing the selection plays the
 * navigate sound if one is set.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using dadooGames;
using dadooGames.UI;

namespace Curling09
{
	public class MedalTable : TableBase<MedalEntry>
	{
		const int ICON_WIDTH = 64;
		const int ICON_HEIGHT = 68;
		const int PADDING = 10;

		Texture2D medals;
		SpriteSheetData medalData;
		Texture2D blank;
		Texture2D corner;

		public SpriteBatch SpriteBatch { get; set; }

		public SoundEffect NavigateSoundEffect { get; set; }

		public MedalTable(int columns, int rows)
			: base(columns, rows)
		{
			MatchEventCount counts = ScreenManager.Current.PrimaryPlayer.MatchEvents;

			for (int i = 0; i < MedalResourceManager.MAX_MEDALS; i++)
			{
				// The cell index doubles as the medal type, so cell i shows enum value i and also
				// picks sprite i from the sheet in DrawCellContent.
				MatchEventType medal = (MatchEventType)i;
				int count = counts[medal];

				this[i] = new MedalEntry()
				{
					Medal = medal,
					Count = count,
					Text = count == 0 ? string.Empty : count.ToString()
				};
			}
		}

		protected override void OnSelectedCellChanged()
		{
			if (NavigateSoundEffect != null)
				NavigateSoundEffect.Play();

			base.OnSelectedCellChanged();
		}

		public override void LoadContent()
		{
			blank = Content.Load<Texture2D>("blank");
			corner = Content.Load<Texture2D>("corner-10x10");

			medals = Content.Load<Texture2D>("medals");
			medalData = new SpriteSheetData(medals, ICON_WIDTH, ICON_HEIGHT);
		}

		protected override Point MeasureCell(MedalEntry cell)
		{
			return new Point()
			{
				X = 32 + PADDING + (int)Math.Ceiling(Style.Font.MeasureString(cell.Text).X) + CellPadding,
				Y = 34
			};
		}

		protected override void DrawCellContent(GameTime gameTime, MedalEntry content, ref Rectangle bounds, bool selected)
		{
			Rectangle source = medalData[(int)content.Medal];

			Rectangle icon = bounds;
			icon.Width = 32;
			icon.Height = 34;

			Rectangle destination = icon;

			if (selected)
			{
				// The selected icon grows 12 pixels per side, from 32x34 to 56x58, and shifts left
				// 5 and down 2. The text is still placed from the unenlarged icon.
				destination.Inflate(12, 12);
				destination.X -= 5;
				destination.Y += 2;
			}

			SpriteBatch.Draw(medals, destination, source, Color.White.WithAlpha(!selected && content.Count == 0 ? 0.3f : 1.0f));

			Vector2 position = new Vector2()
			{
				X = icon.Right + PADDING,
				Y = bounds.Y
			};

			SpriteBatch.DrawString(Style.Font, content.Text, position, Color.White);
		}

		protected override void DrawCellBackground(GameTime gameTime, MedalEntry content, ref Rectangle bounds, bool selected)
		{
			Color color = selected ? DrawingHelper.Blue : content.Count == 0 ? new Color(.1f, .1f, .1f) : new Color(.2f, .2f, .2f);

			// Unselected cells shrink 2 pixels per side, so the selected cell stands out. Because
			// bounds is passed by ref, the caller's rectangle shrinks too.
			if (!selected)
				bounds.Inflate(-2, -2);

			DrawingHelper.DrawRectangle(bounds, color, corner, blank, SpriteBatch);
		}

		protected override void DrawTableBackground(GameTime gameTime, ref Rectangle bounds)
		{
			DrawingHelper.DrawRectangle(bounds, new Color(.1f, .1f, .1f), corner, blank, SpriteBatch);
		}
	}
}
