using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace dadooGames.UI
{
    /// <summary>
    /// The frames of a sprite sheet: cells of one size, numbered left to right, then row by row.
    /// </summary>
    public class SpriteSheetData
    {
        private readonly int columns;
        private readonly int cellWidth;
        private readonly int cellHeight;

        public SpriteSheetData(Texture2D texture, int cellWidth, int cellHeight)
        {
            this.cellWidth = cellWidth;
            this.cellHeight = cellHeight;
            columns = texture.Width / cellWidth;
            Count = columns * (texture.Height / cellHeight);
        }

        /// <summary>
        /// The number of whole frames the sheet holds.
        /// </summary>
        public int Count { get; private set; }

        /// <summary>
        /// The source rectangle of frame index.
        /// </summary>
        public Rectangle this[int index]
        {
            get { return new Rectangle(index % columns * cellWidth, index / columns * cellHeight, cellWidth, cellHeight); }
        }
    }
}
