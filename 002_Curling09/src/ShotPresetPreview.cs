/*
 * Draws a scaled picture of part of the sheet with the current preset's stones on it.
 * PerformLayout, which reruns whenever Position is set, derives the scale, the center line and the
 * stone size from the style's width and height. Draw then maps each stone's simulation position to
 * the screen through SimulationToScreen. SpriteBatch, Background and Stone must be set before
 * drawing.
 */
using dadooGames.UI;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Curling09
{
	public class ShotPresetPreview : Container
	{
		protected Rectangle backgroundArea;
		protected Vector2 scale;
		protected Vector2 origin;
		protected int centerLine;
		protected float hogLine;

		private Point stoneOffset;

		public SpriteBatch SpriteBatch { get; set; }
		public ShotPreset CurrentShot { get; set; }
		public Texture2D Background { get; set; }
		public Texture2D Stone { get; set; }

		public override Vector2 Position
		{
			get
			{
				return base.Position;
			}
			set
			{
				base.Position = value;
				PerformLayout();
			}
		}

		public void PerformLayout()
		{
			hogLine = Conversions.MetersToUnits(33.22f);
			Rectangle titleArea = GraphicsDevice.Viewport.TitleSafeArea;

			// A missing width or height counts as 0, which gives a zero scale and zero-size
			// stones.
			int width =  Style.Width ?? 0;
			int height = Style.Height ?? 0;

			origin = new Vector2();
			origin.X = Position.X;
			origin.Y = Position.Y;

			centerLine = (int)origin.X + width / 2;
			scale.X = width /  Conversions.MetersToUnits(4.75f);
			scale.Y = height / Conversions.MetersToUnits(8.23f);

			backgroundArea = new Rectangle();
			backgroundArea.X = (int)origin.X;
			backgroundArea.Y = (int)origin.Y;
			backgroundArea.Width = width;
			backgroundArea.Height = height;

			// Half the stone's drawn size, truncated; each stone is drawn 2 * stoneOffset wide,
			// centered on its mapped position.
			stoneOffset.X = (int)(scale.X * StonePhysics.RADIUS);
			stoneOffset.Y = (int)(scale.Y * StonePhysics.RADIUS);
		}

		public override void Draw(GameTime gameTime)
		{
			SpriteBatch.Draw(Background, backgroundArea, null, Color.White, 0, Vector2.Zero, SpriteEffects.None, 0);

			if (CurrentShot != null)
			{
				Vector2 stonePosition;
				Rectangle stoneBounds = new Rectangle();

				foreach (var stone in CurrentShot.Stones)
				{
					SimulationToScreen(stone.Position, out stonePosition);

					stoneBounds.X = (int)stonePosition.X - stoneOffset.X;
					stoneBounds.Y = (int)stonePosition.Y - stoneOffset.Y;
					stoneBounds.Width = stoneOffset.X * 2;
					stoneBounds.Height = stoneOffset.Y * 2;

					SpriteBatch.Draw(Stone, stoneBounds, stone.Color);
				}
			}
		}

		protected void SimulationToScreen(Vector2 simulation, out Vector2 screen)
		{
			screen = new Vector2();
			// X is measured from the center line, and Y upward from the bottom edge starting at
			// hogLine; with scale.X = 2, X = -3.4 gives -6.8, truncated to -6.
			screen.X = centerLine + (int)(simulation.X * scale.X);
			screen.Y = backgroundArea.Bottom - (int)((simulation.Y - hogLine) * scale.Y);
		}
	}
}
