using System;
using Microsoft.Xna.Framework;

namespace dadooGames.UI
{
    /// <summary>
    /// Raised by a table for the content of its selected cell.
    /// </summary>
    public delegate void TableCellEventHandler<T>(TableBase<T> table, T cellContent);

    /// <summary>
    /// A grid of cells, filled in rows from the top-left, with a cursor on one cell. While
    /// enabled, the direction input moves the cursor to the next cell that ValidateSelection
    /// accepts in that direction; at an edge it stops, or wraps round to the opposite edge when
    /// AllowInputWrap is set.
    /// </summary>
    /// <remarks>
    /// Each column is as wide and each row as high as its largest measured cell. A cell's box is
    /// that size with CellPadding around it; CellSpacing separates the boxes, and the style's
    /// padding surrounds them inside the table's box, which starts at Position plus the style's
    /// margin.
    /// </remarks>
    public abstract class TableBase<T> : Container
    {
        private readonly int columns;
        private readonly int rows;
        private readonly T[] cells;
        private readonly int[] columnWidths;
        private readonly int[] rowHeights;
        private int selectedColumn;
        private int selectedRow;

        protected TableBase(int columns, int rows)
        {
            this.columns = columns;
            this.rows = rows;
            cells = new T[columns * rows];
            columnWidths = new int[columns];
            rowHeights = new int[rows];
        }

        /// <summary>
        /// Raised when the cursor moves to another cell, and when the selection is cleared.
        /// </summary>
        public event TableCellEventHandler<T> SelectedCellChanged;

        public bool AllowInputWrap { get; set; }

        /// <summary>
        /// The room in pixels around each cell's content, inside its box.
        /// </summary>
        public int CellPadding { get; set; }

        /// <summary>
        /// The gap in pixels between the cells' boxes.
        /// </summary>
        public int CellSpacing { get; set; }

        public IDirectionInputManager InputManager { get; set; }

        /// <summary>
        /// The size of the table's box as of the last layout, padding included and margin left out.
        /// </summary>
        public Vector2 ContentSize { get; private set; }

        /// <summary>
        /// A cell by its place in reading order: index = row * columns + column.
        /// </summary>
        public T this[int index]
        {
            get { return cells[index]; }
            set { cells[index] = value; }
        }

        public T this[int column, int row]
        {
            get { return cells[row * columns + column]; }
        }

        public void Initialize()
        {
            LoadContent();
        }

        /// <summary>
        /// Moves the cursor back to the first cell that can be selected.
        /// </summary>
        public void ClearSelection()
        {
            for (int index = 0; index < cells.Length; index++)
            {
                if (ValidateSelection(index % columns, index / columns))
                {
                    selectedColumn = index % columns;
                    selectedRow = index / columns;
                    OnSelectedCellChanged();
                    return;
                }
            }
        }

        /// <summary>
        /// Measures every cell and works out the columns, the rows and ContentSize.
        /// </summary>
        public void PerformLayout()
        {
            Array.Clear(columnWidths, 0, columns);
            Array.Clear(rowHeights, 0, rows);
            for (int row = 0; row < rows; row++)
            {
                for (int column = 0; column < columns; column++)
                {
                    Point size = MeasureCell(this[column, row]);
                    columnWidths[column] = Math.Max(columnWidths[column], size.X);
                    rowHeights[row] = Math.Max(rowHeights[row], size.Y);
                }
            }

            ContentSize = new Vector2(
                Style.Padding.X + Extent(columnWidths) + Style.Padding.Z,
                Style.Padding.Y + Extent(rowHeights) + Style.Padding.W);
        }

        public override void Update(GameTime gameTime)
        {
            if (!Enabled)
                return;

            if (InputManager.IsLeft(null))
                Move(-1, 0);
            else if (InputManager.IsRight(null))
                Move(1, 0);
            else if (InputManager.IsUp(null))
                Move(0, -1);
            else if (InputManager.IsDown(null))
                Move(0, 1);
        }

        /// <summary>
        /// Draws the table's background, then each cell's background and content. Only an enabled
        /// table shows its cursor.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            Vector2 origin = Position + new Vector2(Style.Margin.X, Style.Margin.Y);
            Rectangle table = new Rectangle((int)origin.X, (int)origin.Y, (int)ContentSize.X, (int)ContentSize.Y);
            DrawTableBackground(gameTime, ref table);

            int y = (int)(origin.Y + Style.Padding.Y);
            for (int row = 0; row < rows; row++)
            {
                int x = (int)(origin.X + Style.Padding.X);
                for (int column = 0; column < columns; column++)
                {
                    T content = this[column, row];
                    bool selected = Enabled && column == selectedColumn && row == selectedRow;
                    Rectangle box = new Rectangle(x, y, columnWidths[column] + 2 * CellPadding, rowHeights[row] + 2 * CellPadding);
                    Rectangle background = box;
                    DrawCellBackground(gameTime, content, ref background, selected);
                    box.Inflate(-CellPadding, -CellPadding);
                    DrawCellContent(gameTime, content, ref box, selected);
                    x += columnWidths[column] + 2 * CellPadding + CellSpacing;
                }

                y += rowHeights[row] + 2 * CellPadding + CellSpacing;
            }
        }

        protected abstract Point MeasureCell(T cell);

        protected abstract void DrawCellContent(GameTime gameTime, T content, ref Rectangle bounds, bool selected);

        /// <summary>
        /// Draws behind a cell; a plain table draws nothing there.
        /// </summary>
        protected virtual void DrawCellBackground(GameTime gameTime, T content, ref Rectangle bounds, bool selected)
        {
        }

        /// <summary>
        /// Draws behind the whole table; a plain table draws nothing there.
        /// </summary>
        protected virtual void DrawTableBackground(GameTime gameTime, ref Rectangle bounds)
        {
        }

        /// <summary>
        /// Raises SelectedCellChanged with the selected cell's content.
        /// </summary>
        protected virtual void OnSelectedCellChanged()
        {
            if (SelectedCellChanged != null)
                SelectedCellChanged(this, this[selectedColumn, selectedRow]);
        }

        /// <summary>
        /// Whether the cursor may stand on a cell: any cell inside the grid.
        /// </summary>
        protected virtual bool ValidateSelection(int column, int row)
        {
            return column >= 0 && column < columns && row >= 0 && row < rows;
        }

        private void Move(int columnStep, int rowStep)
        {
            int column = selectedColumn;
            int row = selectedRow;
            while (true)
            {
                column += columnStep;
                row += rowStep;
                if (column < 0 || column >= columns || row < 0 || row >= rows)
                {
                    if (!AllowInputWrap)
                        return;
                    column = (column + columns) % columns;
                    row = (row + rows) % rows;
                }

                // Back round at the start: no other cell that way can be selected.
                if (column == selectedColumn && row == selectedRow)
                    return;

                if (ValidateSelection(column, row))
                {
                    selectedColumn = column;
                    selectedRow = row;
                    OnSelectedCellChanged();
                    return;
                }
            }
        }

        /// <summary>
        /// The length of a line of cells: their sizes, their padding and the spacing between them.
        /// </summary>
        private int Extent(int[] sizes)
        {
            int extent = 0;
            foreach (int size in sizes)
                extent += size + 2 * CellPadding;
            return extent + CellSpacing * (sizes.Length - 1);
        }
    }
}
