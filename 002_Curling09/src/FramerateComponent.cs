/*
 * Displays the number of frames drawn in the last second as text in the top-left of the title-safe
 * area. Draw counts frames. Update publishes that count and restarts it once more than a second of
 * game time has accumulated. Margin is only read in LoadContent, while Font and Color are read on
 * every Draw.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Curling09
{
	public class FramerateComponent : DrawableGameComponent
	{
		private static readonly TimeSpan ONE_SECOND = TimeSpan.FromSeconds(1);

		private Vector2 position;
		private SpriteBatch spriteBatch;
		private int frameRate;
		private int frameCounter;
		private TimeSpan elapsedTime;

		#region Properties

		public SpriteFont Font { get; set; }

		public Color Color { get; set; }

		public Vector2 Margin { get; set; }

		#endregion

		#region Class methods

		public FramerateComponent(Game game) : base(game)
		{
			elapsedTime = TimeSpan.Zero;
		}

		#endregion

		#region Base class overrides

		protected override void LoadContent()
		{
			spriteBatch = new SpriteBatch(GraphicsDevice);
			// Position in upper left corner of the title safe area
			var adjustedRect = Game.GraphicsDevice.Viewport.TitleSafeArea;
			position = new Vector2(adjustedRect.X + Margin.X, adjustedRect.Y + Margin.Y);
		}
		
		public override void Update(GameTime gameTime)
		{
			elapsedTime += gameTime.ElapsedGameTime;
			if (elapsedTime > ONE_SECOND)
			{
				// Subtracting rather than zeroing keeps the overshoot, e.g. 1.016 s leaves 0.016 s
				// toward the next second.
				elapsedTime -= ONE_SECOND;
				frameRate = frameCounter;
				frameCounter = 0;
			}
		}

		public override void Draw(GameTime gameTime)
		{
			// Counting in Draw measures rendered frames, since under a fixed time step Update can
			// run more often than Draw.
			frameCounter++;

			spriteBatch.Begin(SpriteSortMode.Texture, BlendState.NonPremultiplied);
			spriteBatch.DrawString(Font, Conversions.ToString(frameRate), position, Color);
			spriteBatch.End();
		}
		#endregion
	}
}
