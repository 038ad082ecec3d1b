using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace dadooGames.UI
{
    /// <summary>
    /// An item a scroll list shows. While it scrolls into its line, its TransitionValue falls from
    /// 1 to 0 and it draws itself that part of its Height away from its Position, on the side its
    /// own direction names; while it expires, the value rises from 0 to 1 as it fades out in place.
    /// </summary>
    public interface IScrollListItem : IPoolable
    {
        Vector2 Position { get; set; }

        int Height { get; set; }

        bool IsExpiring { get; set; }

        float TransitionValue { get; set; }

        void Draw(GameTime gameTime, SpriteBatch spriteBatch);
    }

    /// <summary>
    /// A column of messages that come and go, one ItemHeight apart. The oldest item stands at
    /// Position and each new one is added at the end. An item is shown for the list's lifetime,
    /// then fades out over the transition time and leaves the list, free for its pool again; the
    /// items after it then scroll one line towards Position over the transition time.
    /// </summary>
    public abstract class ScrollListBase : Container
    {
        private class Entry
        {
            public IScrollListItem Item;
            public int? Expiry;
            public bool Scrolling;
        }

        private readonly float lifetime;
        private readonly float transitionTime;
        private readonly List<Entry> shown = new List<Entry>();
        private int? scroll;

        /// <param name="lifetime">How long an item is shown before it fades, in milliseconds.</param>
        /// <param name="transitionTime">How long a fade or a scroll takes, in milliseconds.</param>
        protected ScrollListBase(int lifetime, int transitionTime)
        {
            this.lifetime = lifetime;
            this.transitionTime = transitionTime;
        }

        public SpriteBatch SpriteBatch { get; set; }

        public TransitionManager TransitionManager { get; set; }

        public TimerManager TimerManager { get; set; }

        /// <summary>
        /// The height of one line, which each item is given.
        /// </summary>
        public int ItemHeight { get; set; }

        /// <summary>
        /// Where each item stands from the one before it: 1 below it, -1 above.
        /// </summary>
        protected abstract int ItemDirection { get; }

        public void AddItem(IScrollListItem item)
        {
            item.Height = ItemHeight;
            Entry entry = new Entry();
            entry.Item = item;
            shown.Add(entry);
            TimerManager.SetTimeout(lifetime, delegate(object sender, EventArgs e)
            {
                item.IsExpiring = true;
                entry.Expiry = TransitionManager.SetTransition(transitionTime, delegate(object s, EventArgs a)
                {
                    Remove(entry);
                });
            });
        }

        /// <summary>
        /// Places each item in its line and hands it its transition's value.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            float scrolled = scroll.HasValue ? TransitionManager[scroll.Value] : 0f;
            for (int i = 0; i < shown.Count; i++)
            {
                Entry entry = shown[i];
                entry.Item.Position = Position + new Vector2(0f, ItemDirection * ItemHeight * i);
                if (entry.Expiry.HasValue)
                    entry.Item.TransitionValue = TransitionManager[entry.Expiry.Value];
                else
                    entry.Item.TransitionValue = entry.Scrolling ? scrolled : 0f;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            foreach (Entry entry in shown)
                entry.Item.Draw(gameTime, SpriteBatch);
        }

        /// <summary>
        /// Drops a faded item and scrolls the items after it into the lines they move up to.
        /// </summary>
        private void Remove(Entry entry)
        {
            int index = shown.IndexOf(entry);
            shown.RemoveAt(index);
            entry.Item.IsAlive = false;
            if (index == shown.Count)
                return;

            for (int i = index; i < shown.Count; i++)
                shown[i].Scrolling = true;

            int id = 0;
            id = TransitionManager.SetTransition(transitionTime, true, delegate(object sender, EventArgs e)
            {
                // A later removal starts a scroll of its own, which this one leaves running.
                if (scroll == id)
                {
                    scroll = null;
                    foreach (Entry moved in shown)
                        moved.Scrolling = false;
                }
            });
            scroll = id;
        }
    }

    /// <summary>
    /// A scroll list that adds its items downwards from Position and scrolls them up.
    /// </summary>
    public class UpwardsScrollList : ScrollListBase
    {
        public UpwardsScrollList(int lifetime, int transitionTime)
            : base(lifetime, transitionTime)
        {
        }

        protected override int ItemDirection
        {
            get { return 1; }
        }
    }

    /// <summary>
    /// A scroll list that adds its items upwards from Position and scrolls them down.
    /// </summary>
    public class DownwardsScrollList : ScrollListBase
    {
        public DownwardsScrollList(int lifetime, int transitionTime)
            : base(lifetime, transitionTime)
        {
        }

        protected override int ItemDirection
        {
            get { return -1; }
        }
    }
}
