/*
 * Game component that shows lines of log text in an upward-scrolling list, updating and drawing
 * that list each frame. AddItem takes a text item from a pool of reusable items, which may grow
 * past its initial 10, copies the list's font and colour into it and hands it to the list.
 */
using System;
using dadooGames;
using dadooGames.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Curling09
{
    public class LogComponent : DrawableGameComponent
    {
        private ScrollListBase list;
        private Pool<TextScrollListItem> itemPool;

        public Vector2 Position
        {
            get { return this.list.Position; }
            set { this.list.Position = value; }
        }

        public SpriteBatch SpriteBatch
        {
            get { return this.list.SpriteBatch; }
            set { this.list.SpriteBatch = value; }
        }

        public LogComponent(Game game)
            : base(game)
        {
            this.list = new UpwardsScrollList(3000, 750);
            // Reads the current screen manager, which must exist when the component is
            // constructed.
            this.list.TransitionManager = ScreenManager.Current.TransitionManager;
            this.list.TimerManager = ScreenManager.Current.TimerManager;
            this.itemPool = new Pool<TextScrollListItem>(10);
            this.itemPool.AllowNewInstancesAtCapacity = true;
        }

        public void AddItem(String text)
        {
            var item = this.itemPool.Instance;
            item.ScrollDirection = Direction.Vertical;
            item.Style.Visibility = 1;
            // The font is copied per item, so items added before LoadContent get whatever font the
            // list had at that time.
            item.Style.Font = this.list.Style.Font;
            item.Style.ForeColor = this.list.Style.ForeColor;
            item.Text = text;
            this.list.AddItem(item);
        }

        protected override void LoadContent()
        {
            this.list.Style.Visibility = 1;
            this.list.Style.ForeColor = Color.White;
            this.list.Style.Font = this.Game.Content.Load<SpriteFont>("HUD/log-font");
            // Each row's height is the font's line spacing plus 2.
            this.list.ItemHeight = this.list.Style.Font.LineSpacing + 2;
        }

        public override void Update(GameTime gameTime)
        {
            this.list.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            this.list.Draw(gameTime);
        }
    }
}
