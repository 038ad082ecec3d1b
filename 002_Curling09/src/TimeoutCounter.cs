/*
 * A countdown display. Start sets a duration and shows the whole seconds left; Update advances it
 * while the match is not paused and hides it once time runs out; Draw fades the number within each
 * second.
 */
using CurlingGameCommon;
using Curling09.Data;
using dadooGames;
using dadooGames.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using System;


namespace Curling09
{
	public class TimeoutCounter : DrawableGameComponent, IPositional
	{
		float duration;
		float progress;
		float transition;
		float lastTransition;
		string text;

		public SpriteBatch SpriteBatch
		{
			get;
			set;
		}

		public Vector2 Position
		{
			get;
			set;
		}

		public SpriteFont Font
		{
			get;
			set;
		}

		public Color ForeColor
		{
			get;
			set;
		}

		public SoundEffect TickSound
		{
			get;
			set;
		}

		public int TickStart
		{
			get;
			set;
		}

		public event EventHandler Starting;

		public TimeoutCounter(Microsoft.Xna.Framework.Game game) : base(game)
		{
		}

		public void Start(float seconds)
		{
			// Zero or negative values are ignored, and the counter stays as it was.
			if (seconds > 0)
			{
				duration = seconds;
				progress = 0;
				text = ((int)Math.Ceiling(seconds)).ToString();
				transition = 1 - (duration % 1);
				lastTransition = transition;

				if (this.Starting != null)
					this.Starting(this, EventArgs.Empty);

				Enabled = true;
				Visible = true;
			}
		}

		public override void Update(GameTime gameTime)
		{
			if (Enabled && !ScreenManager.Current.MatchManager.IsPaused)
			{
				float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
				progress += elapsedSeconds;

				if (progress > duration)
				{
					Stop();
					return;
				}

				int seconds = (int)Math.Ceiling(duration - progress);
				text = seconds.ToString();
				// Alpha falls from about 1 toward 0 through each second of progress and jumps back
				// up as progress passes a whole second; that jump is what the tick test detects.
				// Example: after Start(3), at progress 1.02 the text becomes 2 and transition
				// rises from about 0.02 to 0.98, so the tick plays if TickStart is 2 or more.
				transition = 1 - (progress % 1);

				if ((transition > lastTransition) && (TickStart != 0) && (TickStart >= seconds) && (TickSound != null))
					TickSound.Play();

				lastTransition = transition;
			}
		}

		public void Stop()
		{
			Enabled = false;
			Visible = false;
		}

		public override void Draw(GameTime gameTime)
		{
			if (Visible)
			{
				if (text != null)
					SpriteBatch.DrawString(Font, text, Position, ForeColor.WithAlpha(transition));
			}
		}
	}
}
