using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace dadooGames.UI
{
    /// <summary>
    /// Text that wraps at word boundaries to the width of its Dimensions and starts a new line at
    /// each line break. A width of zero or less leaves the lines unwrapped; a word wider than the
    /// width keeps a line of its own.
    /// </summary>
    public class MultilineLabel
    {
        private readonly List<string> lines = new List<string>();
        private bool wrapped;
        private float contentWidth;
        private string text;
        private SpriteFont font;
        private Vector2 dimensions;

        public string Text
        {
            get { return text; }
            set { text = value; wrapped = false; }
        }

        public SpriteFont Font
        {
            get { return font; }
            set { font = value; wrapped = false; }
        }

        /// <summary>
        /// The box the text is wrapped to; only its width (X) limits the lines.
        /// </summary>
        public Vector2 Dimensions
        {
            get { return dimensions; }
            set { dimensions = value; wrapped = false; }
        }

        public Color ForeColor { get; set; }

        public Vector2 Position { get; set; }

        /// <summary>
        /// The height of the wrapped lines: one line spacing each.
        /// </summary>
        public float ContentHeight
        {
            get
            {
                Wrap();
                return font == null ? 0f : lines.Count * font.LineSpacing;
            }
        }

        /// <summary>
        /// The width of the widest wrapped line.
        /// </summary>
        public float ContentWidth
        {
            get
            {
                Wrap();
                return contentWidth;
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            Wrap();
            Vector2 position = Position;
            foreach (string line in lines)
            {
                spriteBatch.DrawString(font, line, position, ForeColor);
                position.Y += font.LineSpacing;
            }
        }

        private void Wrap()
        {
            if (wrapped)
                return;
            wrapped = true;
            lines.Clear();
            contentWidth = 0f;
            if (text == null || font == null)
                return;

            foreach (string paragraph in text.Replace("\r\n", "\n").Split('\n'))
            {
                string line = null;
                foreach (string word in paragraph.Split(' '))
                {
                    string longer = line == null ? word : line + " " + word;
                    if (line != null && dimensions.X > 0 && font.MeasureString(longer).X > dimensions.X)
                    {
                        AddLine(line);
                        line = word;
                    }
                    else
                    {
                        line = longer;
                    }
                }
                AddLine(line);
            }
        }

        private void AddLine(string line)
        {
            lines.Add(line);
            contentWidth = Math.Max(contentWidth, font.MeasureString(line).X);
        }
    }
}
