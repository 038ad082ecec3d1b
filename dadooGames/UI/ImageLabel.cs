using System;
using Curling09;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace dadooGames.UI
{
    /// <summary>
    /// A button glyph followed by its text, such as "(A) Select". Its box is the style's margin
    /// and padding around the image, the spacing and the text; both are centred on one line.
    /// </summary>
    public class ImageLabel
    {
        /// <summary>
        /// How long Update takes to fade the label fully in or out when its visibility changes.
        /// </summary>
        private const float FADE_MILLISECONDS = 250f;

        private float? shownVisibility;

        public ImageLabel()
        {
            Style = new Style();
        }

        public Texture2D Image { get; set; }

        public string Text { get; set; }

        /// <summary>
        /// The gap in pixels between the image and the text.
        /// </summary>
        public int Spacing { get; set; }

        public SpriteBatch SpriteBatch { get; set; }

        public Style Style { get; private set; }

        /// <summary>
        /// The top-left corner of the label's box, margin included.
        /// </summary>
        public Vector2 Position { get; set; }

        /// <summary>
        /// Measures the label and stores its size, margin and padding included, in Style.Width and
        /// Style.Height.
        /// </summary>
        public void PerformLayout()
        {
            Vector2 content = MeasureContent();
            Vector4 margin = Style.Margin;
            Vector4 padding = Style.Padding;
            Style.Width = (int)Math.Ceiling(margin.X + padding.X + content.X + padding.Z + margin.Z);
            Style.Height = (int)Math.Ceiling(margin.Y + padding.Y + content.Y + padding.W + margin.W);
        }

        /// <summary>
        /// Fades the label towards its style's visibility. Once a label is updated it draws at the
        /// faded value; a label that is never updated shows its visibility at once.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            float target = Style.Visibility;
            if (!shownVisibility.HasValue)
            {
                shownVisibility = target;
                return;
            }

            float step = (float)gameTime.ElapsedGameTime.TotalMilliseconds / FADE_MILLISECONDS;
            float shown = shownVisibility.Value;
            shownVisibility = shown < target ? Math.Min(target, shown + step) : Math.Max(target, shown - step);
        }

        public void Draw(GameTime gameTime)
        {
            float alpha = shownVisibility ?? Style.Visibility;
            if (alpha <= 0f)
                return;

            Vector2 content = MeasureContent();
            Vector2 position = Position;
            position.X += Style.Margin.X + Style.Padding.X;
            position.Y += Style.Margin.Y + Style.Padding.Y;

            if (Image != null)
            {
                Vector2 imagePosition = new Vector2(position.X, (float)Math.Floor(position.Y + (content.Y - Image.Height) / 2f));
                SpriteBatch.Draw(Image, imagePosition, Color.White.WithAlpha(alpha));
                position.X += Image.Width + Spacing;
            }

            if (HasText)
            {
                Vector2 size = Style.Font.MeasureString(Text);
                position.Y = (float)Math.Floor(position.Y + (content.Y - size.Y) / 2f);
                SpriteBatch.DrawString(Style.Font, Text, position, Style.ForeColor.WithAlpha(alpha));
            }
        }

        private bool HasText
        {
            get { return !string.IsNullOrEmpty(Text) && Style.Font != null; }
        }

        /// <summary>
        /// The size of the image, the spacing and the text, without margin or padding.
        /// </summary>
        private Vector2 MeasureContent()
        {
            Vector2 size = Vector2.Zero;
            if (Image != null)
            {
                size.X = Image.Width;
                size.Y = Image.Height;
            }

            if (HasText)
            {
                Vector2 text = Style.Font.MeasureString(Text);
                if (Image != null)
                    size.X += Spacing;
                size.X += text.X;
                size.Y = Math.Max(size.Y, text.Y);
            }

            return size;
        }
    }
}
