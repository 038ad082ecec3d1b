using System;
using System.Collections;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace dadooGames.Debug
{
    /// <summary>
    /// The game run after a crash: it shows the exception's text, fading it in over
    /// <see cref="TransitionOnSeconds"/>, until the window is closed or Escape or Back is pressed.
    /// </summary>
    public class DebugGame : Game
    {
        private readonly string text;
        private SpriteBatch spriteBatch;
        private SpriteFont font;
        private float shownSeconds;

        public DebugGame(Exception exception)
        {
            text = exception.ToString();
            // The crashed game's disposal queued its GL context for deletion and then closed SDL's
            // video with it; this game's loop would delete that stale context and crash natively.
            ((IList)typeof(GraphicsDevice).GetField("_disposeContexts", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
        }

        public float TransitionOnSeconds { get; set; }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            font = Content.Load<SpriteFont>("Fonts/default");
        }

        protected override void Update(GameTime gameTime)
        {
            if (Keyboard.GetState().IsKeyDown(Keys.Escape) ||
                GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.Back))
            {
                Exit();
            }
            shownSeconds += (float)gameTime.ElapsedGameTime.TotalSeconds;
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            float alpha = TransitionOnSeconds > 0 ? Math.Min(1f, shownSeconds / TransitionOnSeconds) : 1f;

            // The whole text is scaled down until it fits the screen.
            Rectangle area = GraphicsDevice.Viewport.TitleSafeArea;
            Vector2 size = font.MeasureString(text);
            float scale = Math.Min(1f, Math.Min(area.Width / size.X, area.Height / size.Y));
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            spriteBatch.DrawString(font, text, new Vector2(area.X, area.Y), new Color(Color.White, alpha),
                0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
            spriteBatch.End();
            base.Draw(gameTime);
        }
    }
}
