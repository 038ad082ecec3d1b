using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace dadooGames.UI
{
    /// <summary>
    /// A value of a single-select list with the text it shows.
    /// </summary>
    public class ListItem<T>
    {
        public T Value { get; set; }

        public string Text { get; set; }
    }

    /// <summary>
    /// Shows one of its values at a time between a left and a right arrow. While enabled, left and
    /// right step to the previous and next value; at the ends they stop, or wrap round when
    /// AllowInputWrap is set.
    /// </summary>
    public abstract class SingleSelectListBase<T> : Container, IPlayerController
    {
        private readonly List<ListItem<T>> items = new List<ListItem<T>>();
        private int selectedIndex = -1;

        /// <summary>
        /// Raised whenever another value becomes the selected one.
        /// </summary>
        public event EventHandler SelectionChanged;

        public bool AllowInputWrap { get; set; }

        public IDirectionInputManager InputManager { get; set; }

        /// <summary>
        /// The player the list reads; null reads every player.
        /// </summary>
        public PlayerIndex? Controller { get; set; }

        /// <summary>
        /// The gap in pixels between each arrow and the value.
        /// </summary>
        public int NavigationPadding { get; set; }

        /// <summary>
        /// The room each arrow takes.
        /// </summary>
        public Vector2 NavigationSize { get; set; }

        /// <summary>
        /// Setting a value that no item holds leaves the selection as it is.
        /// </summary>
        public T SelectedValue
        {
            get { return items[selectedIndex].Value; }
            set
            {
                int index = items.FindIndex(item => EqualityComparer<T>.Default.Equals(item.Value, value));
                if (index >= 0)
                    Select(index);
            }
        }

        /// <summary>
        /// Adds a value at the end; the first value added is selected.
        /// </summary>
        public void AddItem(T value, string text)
        {
            ListItem<T> item = new ListItem<T>();
            item.Value = value;
            item.Text = text;
            items.Add(item);
            if (selectedIndex < 0)
                selectedIndex = 0;
        }

        /// <summary>
        /// Measures the list and stores its size in Style.Width and Style.Height: the padding, the
        /// two arrows with their gaps, and the widest value text.
        /// </summary>
        public void PerformLayout()
        {
            Vector4 padding = Style.Padding;
            float height = Math.Max(Style.Font.LineSpacing, NavigationSize.Y);
            Style.Width = (int)Math.Ceiling(padding.X + 2 * (NavigationSize.X + NavigationPadding) + WidestText() + padding.Z);
            Style.Height = (int)Math.Ceiling(padding.Y + height + padding.W);
        }

        public override void Update(GameTime gameTime)
        {
            if (!Enabled || items.Count == 0)
                return;

            if (InputManager.IsLeft(Controller))
                Step(-1);
            else if (InputManager.IsRight(Controller))
                Step(1);
        }

        /// <summary>
        /// Draws the background, the left arrow, the selected value centred between the arrows, and
        /// the right arrow.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            Rectangle bounds = new Rectangle((int)Position.X, (int)Position.Y,
                Style.Width.GetValueOrDefault(), Style.Height.GetValueOrDefault());
            DrawBackground(bounds);

            Vector2 position = new Vector2(bounds.X + Style.Padding.X, bounds.Y + Style.Padding.Y);
            DrawNavigation(true, position);

            ListItem<T> item = items[selectedIndex];
            float arrow = NavigationSize.X + NavigationPadding;
            float room = bounds.Width - Style.Padding.X - Style.Padding.Z - 2 * arrow;
            Vector2 text = position;
            text.X += arrow + (float)Math.Floor((room - Style.Font.MeasureString(item.Text).X) / 2f);
            DrawListItem(item, text);

            position.X = bounds.Right - Style.Padding.Z - NavigationSize.X;
            DrawNavigation(false, position);
        }

        protected abstract void DrawBackground(Rectangle bounds);

        protected abstract void DrawNavigation(bool isLeft, Vector2 position);

        protected abstract void DrawListItem(ListItem<T> item, Vector2 position);

        private void Step(int step)
        {
            int index = selectedIndex + step;
            if (index < 0 || index >= items.Count)
            {
                if (!AllowInputWrap)
                    return;
                index = (index + items.Count) % items.Count;
            }

            Select(index);
        }

        private void Select(int index)
        {
            if (index == selectedIndex)
                return;

            selectedIndex = index;
            if (SelectionChanged != null)
                SelectionChanged(this, EventArgs.Empty);
        }

        private float WidestText()
        {
            float widest = 0f;
            foreach (ListItem<T> item in items)
                widest = Math.Max(widest, Style.Font.MeasureString(item.Text).X);
            return widest;
        }
    }
}
