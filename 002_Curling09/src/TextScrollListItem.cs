/*
 * A scroll list entry that draws one line of text. It slides the text by a fraction of its height
 * while scrolling and fades it while expiring, and TransitionValue is the progress value for both.
 * IsAlive reports its pool state and also resets it.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using dadooGames;
using dadooGames.UI;

namespace Curling09
{
	public class TextScrollListItem : Container, IScrollListItem
	{
		#region Properties

		public string Text { get; set; }

		public Direction ScrollDirection { get; set; }

		public bool IsExpiring { get; set; }

		public int Height
		{
			get { return Style.Height.GetValueOrDefault(); }
			set { Style.Height = value; }
		}

		public float TransitionValue { get; set; }

		public TransitionFunction ExpireTransition { get; set; }

		public TransitionFunction ScrollTransition { get; set; }

		#endregion

		#region Constructor

		public TextScrollListItem()
		{
			ExpireTransition = TransitionManager.Quadratic;
			ScrollTransition = TransitionManager.Linear;
		}

		#endregion

		#region Methods

		public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
		{
			// Are we expiring?
			if (IsExpiring)
			{
				// Change transparency
				Style.Visibility = ExpireTransition(1 - TransitionValue);
			}

			// An expiring item is drawn at its base position; only a non-expiring item is offset.
			Vector2 position = Position;

			// Are we moving now?
			if (!IsExpiring)
			{
				// Which direction are we moving?
				switch (ScrollDirection)
				{
					case Direction.Up:
						// With TransitionValue 0.5 and a height of 20, Up draws the text 10 units
						// higher.
						position.Y -= TransitionValue * Style.Height.Value;
						break;
					case Direction.Down:
						position.Y += TransitionValue * Style.Height.Value;
						break;
				}
			}

			// Draw the text
			spriteBatch.DrawString(Style.Font, Text, position, Style.ForeColor.WithAlpha(Style.Visibility));
		}

		#endregion

		#region IPoolable Members

		bool IPoolable.IsAlive
		{
			// Alive unless the item is both expiring and fully faded.
			get { return !(IsExpiring && Style.Visibility == 0); }
			set
			{
				// Setting false marks the item as expiring with zero visibility, so it reads as
				// not alive at once. Setting true restores full visibility.
				IsExpiring = !value;
				Style.Visibility = value ? 1 : 0;
			}
		}

		#endregion

		
	}
}
