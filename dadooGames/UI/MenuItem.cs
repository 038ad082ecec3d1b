using System;

namespace dadooGames.UI
{
    /// <summary>
    /// One entry of a menu: the value it shows, a description, and the event its activation raises.
    /// A disabled item can still be selected, but activating it fails.
    /// </summary>
    public class MenuItem<T>
    {
        public MenuItem()
        {
            Enabled = true;
        }

        public T Value { get; set; }

        public string Description { get; set; }

        public bool Enabled { get; set; }

        /// <summary>
        /// Whatever the owner keeps with the item.
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// Raised when the item is activated in its menu.
        /// </summary>
        public event EventHandler Activated;

        internal void OnActivated()
        {
            if (Activated != null)
                Activated(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// A menu item that shows text.
    /// </summary>
    public class MenuItem : MenuItem<string>
    {
    }
}
