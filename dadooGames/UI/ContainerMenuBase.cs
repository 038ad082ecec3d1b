using System;
using Microsoft.Xna.Framework;

namespace dadooGames.UI
{
    /// <summary>
    /// A menu item that carries a control, such as a list to pick a setting from, shown beside its
    /// text.
    /// </summary>
    public class ContainerMenuItem : MenuItem<string>
    {
        public Container Container { get; set; }
    }

    /// <summary>
    /// A menu whose items carry controls. The controls stand in one column, ContainerSpacing
    /// right of the widest item text, and the selected item's control takes input along with the
    /// menu.
    /// </summary>
    public abstract class ContainerMenuBase : MenuBase<string>
    {
        /// <summary>
        /// The gap in pixels between the item texts and the controls.
        /// </summary>
        public int ContainerSpacing { get; set; }

        /// <summary>
        /// Whether a disabled menu draws its selected item like the others.
        /// </summary>
        public bool HideSelectionWhenDisabled { get; set; }

        protected override bool SelectionVisible
        {
            get { return Enabled || !HideSelectionWhenDisabled; }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            ContainerMenuItem item = SelectedItem as ContainerMenuItem;
            if (item != null && item.Container != null)
                item.Container.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            for (int i = 0; i < Items.Count; i++)
            {
                ContainerMenuItem item = Items[i] as ContainerMenuItem;
                if (item == null || item.Container == null)
                    continue;

                Style style = StyleOf(i);
                Rectangle bounds = ItemBounds(i);
                item.Container.Position = new Vector2(
                    bounds.X + style.Padding.X + TextColumnWidth(style) + ContainerSpacing,
                    bounds.Y + style.Padding.Y);
                item.Container.Draw(gameTime);
            }
        }

        /// <summary>
        /// The text column and the control, with the taller of the text line and the control.
        /// </summary>
        protected override Vector2 MeasureItem(MenuItem<string> item, Style style)
        {
            Vector2 size = new Vector2(TextColumnWidth(style), style.Font.LineSpacing);
            ContainerMenuItem containerItem = item as ContainerMenuItem;
            if (containerItem != null && containerItem.Container != null)
            {
                Style container = containerItem.Container.Style;
                size.X += ContainerSpacing + container.Width.GetValueOrDefault();
                size.Y = Math.Max(size.Y, container.Height.GetValueOrDefault());
            }

            return size;
        }

        private float TextColumnWidth(Style style)
        {
            float widest = 0f;
            foreach (MenuItem<string> item in Items)
            {
                if (!string.IsNullOrEmpty(item.Value))
                    widest = Math.Max(widest, style.Font.MeasureString(item.Value).X);
            }

            return widest;
        }
    }
}
