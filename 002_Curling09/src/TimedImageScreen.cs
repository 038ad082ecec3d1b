/*
 * Shows an image that can only be dismissed after a set time. Update adds game time until the
 * duration is reached, then brightens the Next label and starts accepting the back input, which
 * exits the screen.
 */
using System;

using Microsoft.Xna.Framework;
using dadooGames.UI;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using dadooGames;
using Microsoft.Xna.Framework.Input;

namespace Curling09
{
	public class TimedImageScreen : ImageScreen
	{
		TimeSpan elapsed;
		TimeSpan duration;
		bool timerComplete = false;

		/// <summary>
		/// If left unset, the duration is zero, so the timer completes on the first Update.
		/// </summary>
		public float Milliseconds
		{
			get
			{
				return (float)duration.TotalMilliseconds;
			}
			set
			{
				duration = TimeSpan.FromMilliseconds(value);
			}
		}

		public TimedImageScreen(Texture2D image) : base(image) { }

		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

			if (!timerComplete)
			{
				elapsed += gameTime.ElapsedGameTime;

				if (elapsed >= duration)
				{
					timerComplete = true;
					// labelNext starts at half visibility in AddLabels, so AddLabels must have run
					// before the timer completes; full visibility marks dismissal as allowed.
					labelNext.Style.Visibility = 1;
				}
			}
			PlayerIndex index;

			// Back (Delete key or Back button) is ignored while another screen has focus or before
			// the timer completes.
			if (!otherScreenHasFocus && timerComplete && ScreenManager.InputManager.IsBack(this.ControllingPlayer,out index))
			{
				Exit();
			}
		}

		ImageLabel labelNext;

		protected override void AddLabels(ContentDialogBase dialog)
		{
			labelNext = new ImageLabel();
			labelNext.SpriteBatch = SpriteBatch;
			labelNext.Image = Game.Content.Load<Texture2D>("button-back");
			labelNext.Text = "Next";
			labelNext.Spacing = 5;
			labelNext.Style.ForeColor = Color.White;
			labelNext.Style.Font = ScreenManager.DefaultFont;
			labelNext.Style.Visibility = 0.5f;
			dialog.AddLabel(labelNext);
		}
	}
}
