/*
 * Fills the eight cells of a TableBase built with arguments 2 and 4 with the primary player's
 * statistics, as alternating label and value strings. Cells are measured as font text size plus
 * padding. Each cell's text is drawn at the top-left of its bounds.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using dadooGames;
using dadooGames.UI;


namespace Curling09
{
	public class GameStatsTable : TableBase<string>
	{
		/// <summary>
		/// Wins-losses-ties, so 5 wins, 3 losses and 1 tie render as 5-3-1.
		/// </summary>
		const string RECORD_FORMAT = "{0}-{1}-{2}";

		Texture2D blank;
		Texture2D corner;

		public SpriteBatch SpriteBatch { get; set; }


		public GameStatsTable()
			: base(2, 4)
		{
			// Stats are read once here, so the table shows a snapshot taken at construction and
			// does not refresh.
			GameStats stats = ScreenManager.Current.PrimaryPlayer.Stats;

			// Cells go in order, label then value, for eight cells in total.
			int index = 0;

			this[index++] = "Local Record";
			this[index++] = string.Format(RECORD_FORMAT, stats.LocalWins, stats.LocalLosses, stats.LocalTies) +
				Resources.Space + Resources.Stats_RecordDescription;
			this[index++] = "Online Record";
			this[index++] = string.Format(RECORD_FORMAT, stats.RankedWins, stats.RankedLosses, stats.RankedTies);
			this[index++] = "Stones Thrown";
			this[index++] = stats.ShotsThrown.ToString();
			this[index++] = "Playing Time";

			// Example: 135.5 minutes gives TotalHours 2.26, so hours is 2, leaving 15 minutes and
			// 30 seconds.
			TimeSpan ts = TimeSpan.FromMinutes(stats.MinutesPlayed);
			string time = string.Empty;

			// Under an hour the hours part is omitted, so 45 minutes shows as 45 minutes and 0
			// seconds.
			if (ts.TotalHours >= 1)
			{
				int hours = (int)Math.Floor(ts.TotalHours);
				ts = ts.Subtract(TimeSpan.FromHours(hours));

				// Each unit uses its singular string only for exactly 1; zero and larger values
				// use the plural.
				time = hours + Resources.Space + (hours == 1 ? Resources.Stats_Hour : Resources.Stats_Hours) +
					Resources.Stats_TimeDelimiter +
					ts.Minutes + Resources.Space + (ts.Minutes == 1 ? Resources.Stats_Minute : Resources.Stats_Minutes) +
					Resources.Stats_TimeDelimiter +
					ts.Seconds + Resources.Space + (ts.Seconds == 1 ? Resources.Stats_Second : Resources.Stats_Seconds);
			}
			else
			{
				time = ts.Minutes + Resources.Space + (ts.Minutes == 1 ? Resources.Stats_Minute : Resources.Stats_Minutes) +
					Resources.Stats_TimeDelimiter +
					ts.Seconds + Resources.Space + (ts.Seconds == 1 ? Resources.Stats_Second : Resources.Stats_Seconds);
			}

			this[index++] = time;
		}


		public override void LoadContent()
		{
			blank = Content.Load<Texture2D>("blank");
			corner = Content.Load<Texture2D>("corner-10x10");
		}

		protected override Point MeasureCell(string cell)
		{
			Vector2 size = Style.Font.MeasureString(cell);
			// Padding X and Z widen the cell, Y and W heighten it.
			size.X += (Style.Padding.X + Style.Padding.Z);
			size.Y += (Style.Padding.Y + Style.Padding.W);

			return size.ToPoint();
		}


		protected override void DrawCellContent(GameTime gameTime, string content, ref Rectangle bounds, bool selected)
		{
			Vector2 position = new Vector2();
			position.X = bounds.X;
			position.Y = bounds.Y;


			// SpriteBatch must be assigned and begun by the caller before this draws. Padding is
			// not added to the text position here.
			SpriteBatch.DrawString(Style.Font, content, position, Style.ForeColor);
		}

	}
}
