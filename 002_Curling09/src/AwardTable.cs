/*
 * Shows the primary player's progress on every award as a grid of 64x68 icons, cut from an
 * unlocked or a locked sprite sheet. The constructor fills cells in the award manager's order, and
 * LoadContent must run before drawing to load the textures. SpriteBatch must be set by the owner
 * before drawing. Empty cells cannot be selected and draw nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using dadooGames.Awards;
using dadooGames.UI;
using Microsoft.Xna.Framework.Audio;

namespace Curling09
{
	public class AwardTable : TableBase<AwardProgress>
	{
		private const int ICON_WIDTH = 64;
		private const int ICON_HEIGHT = 68;
		private static Point ICON_SIZE = new Point(ICON_WIDTH, ICON_HEIGHT);

		private Texture2D unlocked;
		private SpriteSheetData unlockedData;

		private Texture2D locked;
		private SpriteSheetData lockedData;

		private Texture2D blank;
		private Texture2D corner;

		public SpriteBatch SpriteBatch { get; set; }
		public SoundEffect NavigateSoundEffect { get; set; }

		public AwardTable(int columns, int rows)
			: base(columns, rows)
		{
			var allAwards = ScreenManager.Current.AwardManager.Awards;
			var playerAwards = ScreenManager.Current.PrimaryPlayer.Awards;

			for (int i = 0; i < allAwards.Count; i++)
			{
				// Cell i holds the progress for the i-th award; cells past the award count stay
				// null.
				this[i] = playerAwards.GetProgress(allAwards[i]);
			}
		}

		protected override void OnSelectedCellChanged()
		{
			// The sound plays on each selection change, before the base handler runs; with no
			// sound set the change is silent.
			if (NavigateSoundEffect != null)
				NavigateSoundEffect.Play();

			base.OnSelectedCellChanged();
		}
		public override void LoadContent()
		{
			blank = Content.Load<Texture2D>("blank");
			corner = Content.Load<Texture2D>("corner-10x10");

			unlocked = Content.Load<Texture2D>("unlocked-awards");
			unlockedData = new SpriteSheetData(unlocked, ICON_WIDTH, ICON_HEIGHT);

			locked = Content.Load<Texture2D>("locked-awards");
			lockedData = new SpriteSheetData(locked, ICON_WIDTH, ICON_HEIGHT);
		}

		protected override Point MeasureCell(AwardProgress cell)
		{
			return ICON_SIZE;
		}

		protected override bool ValidateSelection(int column, int row)
		{
			if (!base.ValidateSelection(column, row))
				return false;

			// Null cells, which lie past the last award, are refused, so navigation cannot land on
			// an empty cell.
			if (this[column, row] == null)
				return false;

			return true;
		}

		protected override void DrawCellContent(GameTime gameTime, AwardProgress content, ref Rectangle bounds, bool selected)
		{
			if (content == null)
				return;

			var isUnlocked = content.Unlocked.HasValue;

			// AwardID indexes both sheets, so an award's locked and unlocked icons must sit at the
			// same frame.
			var source = isUnlocked ? unlockedData[content.AwardID] : lockedData[content.AwardID];

			SpriteBatch.Draw(isUnlocked ? this.unlocked : this.locked, bounds, source, Color.White);
		}
		protected override void DrawCellBackground(GameTime gameTime, AwardProgress content, ref Rectangle bounds, bool selected)
		{
			if (content == null)
				return;

			Color background = selected ? DrawingHelper.Blue : new Color(0.2f, 0.2f, 0.2f);

			// Unselected cells shrink by 2 pixels per side, so 64x68 becomes 60x64; bounds is
			// passed by ref, so the caller's rectangle shrinks too.
			if (!selected)
				bounds.Inflate(-2, -2);

			DrawingHelper.DrawRectangle(bounds, background, corner,blank, SpriteBatch);
		}
		protected override void DrawTableBackground(GameTime gameTime, ref Rectangle bounds)
		{
			DrawingHelper.DrawRectangle(bounds, new Color(0.1f, 0.1f, 0.1f), corner, blank, SpriteBatch);
		}
	}
}
