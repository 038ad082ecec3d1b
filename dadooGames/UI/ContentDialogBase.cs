using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace dadooGames.UI
{
    /// <summary>
    /// A dialog with a title above its box, content inside the style's padding, and a row of
    /// button labels along the bottom, Spacing below the content. A subclass lays its content out
    /// to the width it is given, reports the height it takes, and draws it.
    /// </summary>
    public abstract class ContentDialogBase : Dialog
    {
        private readonly List<ImageLabel> labels = new List<ImageLabel>();

        protected ContentDialogBase()
        {
            HorizontalAligment = AlignmentX.Center;
            VerticalAligment = AlignmentY.Middle;
        }

        public ContentManager Content { get; set; }

        /// <summary>
        /// The player the dialog belongs to; null for any player.
        /// </summary>
        public PlayerIndex? Controller { get; set; }

        /// <summary>
        /// The button labels, left to right. A label whose visibility was never set shows with the
        /// dialog.
        /// </summary>
        public List<ImageLabel> Labels
        {
            get { return labels; }
        }

        /// <summary>
        /// Whether the labels end at the right edge of the content instead of starting at its left.
        /// </summary>
        public bool RightAlignLabels { get; set; }

        /// <summary>
        /// Whether the box narrows to its content and labels, and leaves out any room its style's
        /// height gives beyond them.
        /// </summary>
        public bool ShrinkToFit { get; set; }

        /// <summary>
        /// The gap in pixels between the content and the labels.
        /// </summary>
        public int Spacing { get; set; }

        /// <summary>
        /// The title, drawn in the style's font just above the box.
        /// </summary>
        public string Title { get; set; }

        public Color TitleColor { get; set; }

        /// <summary>
        /// Where the box sits across the title-safe area.
        /// </summary>
        public AlignmentX HorizontalAligment { get; set; }

        /// <summary>
        /// Where the box sits down the title-safe area.
        /// </summary>
        public AlignmentY VerticalAligment { get; set; }

        /// <summary>
        /// The width the content takes; SetMaximumContentWidth sets it when the content is narrower
        /// than it may be, for ShrinkToFit.
        /// </summary>
        protected float ContentWidth { get; set; }

        /// <summary>
        /// The height the content took at the last layout.
        /// </summary>
        protected float ContentHeight { get; private set; }

        public void AddLabel(ImageLabel label)
        {
            labels.Add(label);
        }

        /// <summary>
        /// Loads the dialog's content.
        /// </summary>
        public void Initialize()
        {
            LoadContent();
        }

        /// <summary>
        /// Loads what the content draws with; a dialog with nothing to load leaves it.
        /// </summary>
        public virtual void LoadContent()
        {
        }

        /// <summary>
        /// Fades the labels towards their visibility.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
            foreach (ImageLabel label in labels)
                label.Update(gameTime);
        }

        /// <summary>
        /// Lays the content out to the width of the style less its padding, then sizes the box to
        /// hold the content and the labels (at least the style's height, unless it shrinks to fit),
        /// places it by the alignment and places the content and the labels in it.
        /// </summary>
        public override void PerformLayout()
        {
            Vector4 padding = Style.Padding;
            float labelsWidth = 0f;
            float labelsHeight = 0f;
            foreach (ImageLabel label in labels)
            {
                label.Style.Parent = Style;
                label.PerformLayout();
                labelsWidth += label.Style.Width.GetValueOrDefault();
                labelsHeight = Math.Max(labelsHeight, label.Style.Height.GetValueOrDefault());
            }

            int width = Style.Width.GetValueOrDefault();
            float maximumContentWidth = width - padding.X - padding.Z;
            ContentWidth = maximumContentWidth;
            ContentHeight = SetMaximumContentWidth(maximumContentWidth);

            float height = padding.Y + ContentHeight + padding.W;
            if (labels.Count > 0)
                height += Spacing + labelsHeight;
            if (ShrinkToFit)
                width = Math.Min(width, (int)Math.Ceiling(Math.Max(ContentWidth, labelsWidth) + padding.X + padding.Z));
            else if (Style.Height.HasValue)
                height = Math.Max(height, Style.Height.Value);

            Rectangle bounds = Centered(width, (int)Math.Ceiling(height));
            AdjustPosition(ref bounds);
            Bounds = bounds;

            SetContentPosition(new Vector2(bounds.X + padding.X, bounds.Y + padding.Y));

            Vector2 position = new Vector2(
                RightAlignLabels ? bounds.Right - padding.Z - labelsWidth : bounds.X + padding.X,
                bounds.Bottom - padding.W - labelsHeight);
            foreach (ImageLabel label in labels)
            {
                label.Position = position;
                position.X += label.Style.Width.GetValueOrDefault();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            if (Style.Visibility <= 0f)
                return;

            base.Draw(gameTime);
            if (HasTitle)
            {
                Vector2 titlePosition = new Vector2(Bounds.X + Style.Padding.X, Bounds.Y - Style.Font.MeasureString(Title).Y);
                SpriteBatch.DrawString(Style.Font, Title, titlePosition, Fade(TitleColor));
            }

            DrawContent(gameTime);
            foreach (ImageLabel label in labels)
                label.Draw(gameTime);
        }

        /// <summary>
        /// Moves the box into place in the title-safe area by the alignment, keeping the title on
        /// screen when the box is at the top.
        /// </summary>
        protected virtual void AdjustPosition(ref Rectangle bounds)
        {
            Rectangle area = GraphicsDevice.Viewport.TitleSafeArea;
            if (HorizontalAligment == AlignmentX.Left)
                bounds.X = area.X;

            if (VerticalAligment == AlignmentY.Top)
                bounds.Y = area.Y + (HasTitle ? (int)Style.Font.MeasureString(Title).Y : 0);
            else if (VerticalAligment == AlignmentY.Bottom)
                bounds.Y = area.Bottom - bounds.Height;
        }

        /// <summary>
        /// Lays the content out to at most the given width and returns the height it takes.
        /// </summary>
        protected abstract float SetMaximumContentWidth(float width);

        /// <summary>
        /// Moves the content so that its top-left corner is at the given position.
        /// </summary>
        protected abstract void SetContentPosition(Vector2 contentPosition);

        protected abstract void DrawContent(GameTime gameTime);

        private bool HasTitle
        {
            get { return !string.IsNullOrEmpty(Title) && Style.Font != null; }
        }
    }
}
