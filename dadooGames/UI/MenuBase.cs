using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace dadooGames.UI
{
    /// <summary>
    /// Raised by a menu for one of its items.
    /// </summary>
    public delegate void MenuItemEventHandler<T>(MenuBase<T> src, MenuItem<T> item);

    /// <summary>
    /// A column of items, one of them selected. Up and down move the selection, wrapping at the
    /// ends; activate raises the selected item's Activated event, or ActivationFailed when the item
    /// is disabled. After an activation the menu activates nothing more until ClearActivation.
    /// </summary>
    /// <remarks>
    /// The menu's box starts at Position plus the style's margin and holds the items inside its
    /// padding. Each item is laid out in its own style (SelectedItemStyle for the selected item,
    /// ItemStyle for the others): its margin around its bounds, its padding around its text.
    /// Style.Width fixes the box's width; without it the box takes the widest item.
    /// </remarks>
    public abstract class MenuBase<T> : Container
    {
        private readonly List<Rectangle> itemBounds = new List<Rectangle>();
        private Rectangle bounds;
        private int selectedIndex = -1;
        private bool activated;
        private bool measuredWidth;

        protected MenuBase()
        {
            Items = new List<MenuItem<T>>();
            ItemStyle = new Style();
            ItemStyle.Parent = Style;
            SelectedItemStyle = new Style();
            SelectedItemStyle.Parent = Style;
        }

        /// <summary>
        /// Raised whenever another item becomes the selected one.
        /// </summary>
        public event MenuItemEventHandler<T> SelectionChanged;

        public event MenuItemEventHandler<T> Activated;

        /// <summary>
        /// Raised when the player activates a disabled item.
        /// </summary>
        public event MenuItemEventHandler<T> ActivationFailed;

        /// <summary>
        /// Raised when the player moves the selection.
        /// </summary>
        public event EventHandler Navigation;

        public List<MenuItem<T>> Items { get; private set; }

        public Style ItemStyle { get; private set; }

        public Style SelectedItemStyle { get; private set; }

        public IMenuInputManager InputManager { get; set; }

        /// <summary>
        /// The player the menu reads; null reads every player. An activation hands the menu to the
        /// player who made it.
        /// </summary>
        public PlayerIndex? Controller { get; set; }

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set { Select(value); }
        }

        /// <summary>
        /// Null while the menu has no items.
        /// </summary>
        public MenuItem<T> SelectedItem
        {
            get { return selectedIndex >= 0 && selectedIndex < Items.Count ? Items[selectedIndex] : null; }
        }

        /// <summary>
        /// The height of the menu's box, padding included and margin left out.
        /// </summary>
        public float ContentHeight
        {
            get
            {
                Layout();
                return bounds.Height;
            }
        }

        /// <summary>
        /// The time of the draw under way, for the items' animations.
        /// </summary>
        protected GameTime DrawTime { get; private set; }

        /// <summary>
        /// Whether the selected item is shown as selected.
        /// </summary>
        protected virtual bool SelectionVisible
        {
            get { return true; }
        }

        /// <summary>
        /// Adds an item at the end. The first item of an empty menu becomes the selected one.
        /// </summary>
        public void AddItem(MenuItem<T> item)
        {
            bool unselected = SelectedItem == null;
            Items.Add(item);
            if (unselected)
            {
                selectedIndex = -1;
                Select(Items.Count - 1);
            }
        }

        public void Initialize()
        {
            LoadContent();
        }

        /// <summary>
        /// Selects the first item again.
        /// </summary>
        public void ClearSelection()
        {
            if (Items.Count > 0)
                Select(0);
        }

        /// <summary>
        /// Lets the menu activate an item again.
        /// </summary>
        public void ClearActivation()
        {
            activated = false;
        }

        /// <summary>
        /// Forgets the width the last layout measured, so the next one measures again.
        /// </summary>
        public void ClearLayout()
        {
            if (measuredWidth)
            {
                Style.Width = null;
                measuredWidth = false;
            }
        }

        /// <summary>
        /// Lays the items out and returns the size of the menu's box. Without a set width the
        /// measured one is stored in Style.Width.
        /// </summary>
        public Vector2 PerformLayout()
        {
            if (!Style.Width.HasValue)
            {
                Style.Width = MeasureWidth();
                measuredWidth = true;
            }

            Layout();
            return new Vector2(bounds.Width, bounds.Height);
        }

        public override void Update(GameTime gameTime)
        {
            if (!Enabled || Items.Count == 0)
                return;

            if (InputManager.IsUp(Controller))
                Navigate(-1);
            else if (InputManager.IsDown(Controller))
                Navigate(1);

            PlayerIndex selector;
            if (!activated && InputManager.IsActivate(Controller, out selector))
            {
                MenuItem<T> item = SelectedItem;
                if (item.Enabled)
                {
                    activated = true;
                    Controller = selector;
                    if (Activated != null)
                        Activated(this, item);
                    item.OnActivated();
                }
                else if (ActivationFailed != null)
                {
                    ActivationFailed(this, item);
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            DrawTime = gameTime;
            Layout();
            DrawBackground(bounds);
            for (int i = 0; i < Items.Count; i++)
                DrawItem(Items[i], StyleOf(i), itemBounds[i], IsShownSelected(i));
        }

        /// <summary>
        /// Draws the menu's box behind the items; a plain menu has none.
        /// </summary>
        protected virtual void DrawBackground(Rectangle bounds)
        {
        }

        protected abstract void DrawItem(MenuItem<T> item, Style style, Rectangle bounds, bool selected);

        /// <summary>
        /// Raises SelectionChanged; current is the newly selected item.
        /// </summary>
        protected virtual void OnSelectionChanged(MenuItem<T> previous, MenuItem<T> current)
        {
            if (SelectionChanged != null)
                SelectionChanged(this, current);
        }

        /// <summary>
        /// The size of an item's content, padding and margin left out: its text on one line.
        /// </summary>
        protected virtual Vector2 MeasureItem(MenuItem<T> item, Style style)
        {
            return new Vector2(style.Font.MeasureString(Convert.ToString(item.Value)).X, style.Font.LineSpacing);
        }

        /// <summary>
        /// The bounds of an item as of the last layout or draw.
        /// </summary>
        protected Rectangle ItemBounds(int index)
        {
            return itemBounds[index];
        }

        /// <summary>
        /// The style an item is laid out and drawn in.
        /// </summary>
        protected Style StyleOf(int index)
        {
            return IsShownSelected(index) ? SelectedItemStyle : ItemStyle;
        }

        private bool IsShownSelected(int index)
        {
            return index == selectedIndex && SelectionVisible;
        }

        private void Select(int index)
        {
            if (index == selectedIndex)
                return;

            MenuItem<T> previous = SelectedItem;
            selectedIndex = index;
            OnSelectionChanged(previous, SelectedItem);
        }

        private void Navigate(int step)
        {
            int previous = selectedIndex;
            Select((selectedIndex + step + Items.Count) % Items.Count);
            if (selectedIndex != previous && Navigation != null)
                Navigation(this, EventArgs.Empty);
        }

        private int MeasureWidth()
        {
            float widest = 0f;
            foreach (MenuItem<T> item in Items)
            {
                widest = Math.Max(widest, OuterWidth(item, ItemStyle));
                widest = Math.Max(widest, OuterWidth(item, SelectedItemStyle));
            }

            return (int)Math.Ceiling(Style.Padding.X + widest + Style.Padding.Z);
        }

        private float OuterWidth(MenuItem<T> item, Style style)
        {
            return style.Margin.X + style.Padding.X + MeasureItem(item, style).X + style.Padding.Z + style.Margin.Z;
        }

        private void Layout()
        {
            Vector4 padding = Style.Padding;
            bounds.X = (int)(Position.X + Style.Margin.X);
            bounds.Y = (int)(Position.Y + Style.Margin.Y);
            bounds.Width = Style.Width ?? MeasureWidth();

            float left = bounds.X + padding.X;
            float inner = bounds.Width - padding.X - padding.Z;
            float y = bounds.Y + padding.Y;
            itemBounds.Clear();
            for (int i = 0; i < Items.Count; i++)
            {
                Style style = StyleOf(i);
                Vector4 margin = style.Margin;
                float height = style.Padding.Y + MeasureItem(Items[i], style).Y + style.Padding.W;
                itemBounds.Add(new Rectangle(
                    (int)(left + margin.X),
                    (int)(y + margin.Y),
                    (int)(inner - margin.X - margin.Z),
                    (int)Math.Ceiling(height)));
                y += margin.Y + height + margin.W;
            }

            bounds.Height = (int)Math.Ceiling(y + padding.W - bounds.Y);
        }
    }

    /// <summary>
    /// A menu of text items.
    /// </summary>
    public abstract class MenuBase : MenuBase<string>
    {
    }
}
