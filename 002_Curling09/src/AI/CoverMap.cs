/*
 * Builds a grid over the sheet in which each cell holds flags for the shot types it is covered
 * against. The constructor sizes the grid and turns a texture into a stamp template. Each pass
 * then calls Clear, calls MarkStone once per stone to OR the template into the cells around it,
 * and calls GetCoverage to ask what share of the template area around a point already carries the
 * flag for one shot type.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Curling09.AI
{
    public class CoverMap
    {
        /// <summary>
        /// Each value is a single bit, so a cell can hold several shot types at once; All is the OR
        /// of the four, 0xf.
        /// </summary>
        [Flags]
        public enum CoverType
        {
            None = 0x0,
            Draw = 0x1,
            Raise = 0x2,
            ControlledTakeout = 0x4,
            Takeout = 0x8,
            All = 0xf
        }

        /// <summary>
        /// Side length of one grid cell in sheet units; positions are divided by it and floored to
        /// get a cell index.
        /// </summary>
        private const float CELL_SIZE = 0.53333336f;
        int totalRows;
        int totalColumns;

        /// <summary>
        /// Cover flags per cell, indexed [column, row]; MarkStone only ever ORs into it, so flags
        /// build up until Clear.
        /// </summary>
        private CoverType[,] map;
        /// <summary>
        /// Template width and height in cells, taken straight from the texture's pixel size.
        /// </summary>
        private Point templateSize;
        /// <summary>
        /// Per-cell flags of the stamp, indexed [x, y] like the texture's pixels.
        /// </summary>
        private CoverType[,] template;
        /// <summary>
        /// Template cell that lines up with the stone's own cell: the pixel whose blue channel is
        /// 0.
        /// </summary>
        private Point templateCenter;

        public CoverMap(Vector2 dimensions, Texture2D coverTemplate)
        {
            // Ceiling keeps a partly filled last cell: a width of 1.0 gives 1.0 / 0.5333 = 1.875,
            // so 2 columns.
            totalColumns = (int)Math.Ceiling(dimensions.X / CELL_SIZE);
            totalRows = (int)Math.Ceiling(dimensions.Y / CELL_SIZE);
            map = new CoverType[totalColumns, totalRows];

            //Build the cover template using the provided data
            template = TemplateFromTexture(coverTemplate, out templateSize, out templateCenter);
        }

        /// <summary>
        /// Needed before stones are marked again, since MarkStone never removes a flag.
        /// </summary>
        public void Clear()
        {
            for (int r = 0; r < totalRows; r++)
                for (int c = 0; c < totalColumns; c++)
                    map[c, r] = CoverType.None;
        }

        /// <summary>
        /// Mark a "cone" of cover at provided position based on stone placement template.
        /// </summary>
        /// <param name="position">Position on the sheet of game.  NOTE: Assumes that this position is relative to the xTL == 0, yTL == 0 and is positive in all directions (NOT CENTERED)</param>
        public void MarkStone(Vector2 position)
        {
            //Center of template
            int c = (int)Math.Floor(position.X / CELL_SIZE);
            int r = (int)Math.Floor(position.Y / CELL_SIZE);

            //If center tile is off the grid -- bail
            if (c < 0 || c >= totalColumns || r < 0 || r >= totalRows)
                return;

            //Adjust position for template
            r = r - templateCenter.Y;

            // Walks the template row by row while r and col track the matching map cell; template
            // cells that land off the grid are skipped one at a time rather than dropping the
            // whole stamp. Example: a stone at (1.0, 2.0) is in cell (1, 3); with templateCenter
            // (2, 1) the stamp starts at column -1 and row 2, so only its first column is lost.
            for (int i = 0; i < templateSize.Y; i++)
            {
                int col = c - templateCenter.X;

                for (int j = 0; j < templateSize.X; j++)
                {
                    if (r >= 0 && r < totalRows &&
                        col >= 0 && col < totalColumns &&
                        template[j, i] != CoverType.None)
                    {
                        // OR keeps the flags of earlier stones, so overlapping stamps merge
                        // instead of overwriting each other.
                        map[col, r] |= template[j, i];
                    }
                    col++;
                }
                r++;
            }
        }

        /// <summary>
        /// Returns the share, 0 to 1, of the in-grid template cells around position whose map cell
        /// already has the flag for type; it returns 0 when position is off the grid or no cell
        /// matches.
        /// </summary>
        public float GetCoverage(Vector2 position, Curling09.AI.ShotType type)
        {
            //Center of template
            int c = (int)Math.Floor(position.X / CELL_SIZE);
            int r = (int)Math.Floor(position.Y / CELL_SIZE);

            //If center tile is off the grid -- bail
            if (c < 0 || c >= totalColumns || r < 0 || r >= totalRows)
                return 0f;

            //The shot type must match
            CoverType typeMask;
            // Each ShotType maps to a single CoverType bit; Draw and any other value fall to the
            // Draw bit.
            switch (type)
            {
                case ShotType.Takeout:
                    typeMask = CoverType.Takeout;
                    break;
                case ShotType.ControlledTakeout:
                    typeMask = CoverType.ControlledTakeout;
                    break;
                case ShotType.Raise:
                    typeMask = CoverType.Raise;
                    break;
                default:
                    typeMask = CoverType.Draw;
                    break;
            }

            // maxExistengTiles counts template cells that are non-None and on the grid;
            // existengTiles counts those whose map cell has typeMask set.
            int maxExistengTiles = 0;
            int existengTiles = 0;

            //Set them to the top left of target
            int range = templateCenter.Y * 2 + 1;
            r = r - templateCenter.Y;

            // Scans templateCenter.Y * 2 + 1 rows, as many above the center row as below it,
            // across the full template width.
            for (int i = 0; i < range; i++)
            {
                int col = c - templateCenter.X;

                for (int j = 0; j < templateSize.X; j++)
                {
                    if (r >= 0 && r < totalRows &&
                        col >= 0 && col < totalColumns)
                    {
                        // Rows past the center read a mirrored template row: with templateCenter.Y
                        // of 4, i = 5 reads row 3 and i = 8 reads row 0.
                        int k = i > templateCenter.Y ? (4 - i) + 4 : i;

                        // Whether a cell counts depends only on the template cell being non-None,
                        // not on which types it holds; typeMask is tested against the map alone.
                        if (template[j, k] != CoverType.None)
                        {
                            ++maxExistengTiles;

                            if ((map[col, r] & typeMask) != 0)
                                ++existengTiles;
                        }
                    }

                    col++;
                }

                r++;
            }

            // Testing existengTiles first also avoids dividing by zero when no template cell fell
            // on the grid. Example: 20 counted cells with 5 matching give 0.25.
            if (existengTiles != 0)
                return (float)existengTiles / (float)maxExistengTiles;
            
            return 0f;
        }

        /// <summary>
        /// Reads the pixels into result[x, y]. Transparent pixels stay None, and the blue channel
        /// picks the covered types, with each lower step dropping one more type: 255 gives All,
        /// 0xC0 drops Draw, 0x80 also drops Raise, and 0x40 leaves only Takeout. Blue values
        /// outside these stay None.
        /// </summary>
        private static CoverType[,] TemplateFromTexture(Texture2D texture, out Point size, out Point center)
        { 
            center = new Point();
            size = new Point(texture.Width, texture.Height);

            //Read data
            Color[] data = new Color[texture.Width * texture.Height];
            texture.GetData<Color>(data);

            CoverType[,] result = new CoverType[texture.Width, texture.Height];
            Color curColor;

            int i = 0;
            for (int j = 0; j < texture.Height; j++)
                for (int k = 0; k < texture.Width; k++)
                {
                    // GetData fills the array one row at a time from the top, so i advances in
                    // step with (k, j).
                    curColor = data[i++];

                    if (curColor.A == 0)
                        continue;

                    if (curColor.B == 255)
                        result[k,j] = CoverType.All;
                    else
                        if (curColor.B == 0xC0)
                        result[k,j] = CoverType.Raise | CoverType.ControlledTakeout | CoverType.Takeout;
                    else
                        if (curColor.B == 0x80)
                        result[k,j] = CoverType.ControlledTakeout | CoverType.Takeout;
                    else
                        if (curColor.B == 0x40)
                        result[k,j] = CoverType.Takeout;
                    else if (curColor.B == 0)
                    {
                        // A blue value of 0 marks the center and covers all types; if several
                        // pixels have it, the last one read wins, and if none does, the center
                        // stays at (0, 0).
                        result[k,j] = CoverType.All;
                        center.X = k;
                        center.Y = j;
                    }
                }

            return result;
        }
    }
}
