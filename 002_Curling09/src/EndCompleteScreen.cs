/*
 * Shows a popup at the close of a curling end that says who scored and how many points, with a
 * countdown in the dialog's lower-right corner. Setting End fills the dialog text from that end's
 * scores, lays the dialog out and calls Reset, which restarts the countdown from Duration. Update
 * advances the countdown while the match is not paused and plays TickSound as each new second
 * begins near the end. Once time is up it raises TimerExpired. Draw renders the dialog and the
 * timer text, which fades within each second according to the transition value.
 */
using System;

using dadooGames;
using dadooGames.UI;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

using Curling09.Data;

namespace Curling09
{
    public class EndCompleteScreen : GameScreen
    {
        private End currentEnd;
        private AlertDialog dialog;
        private SpriteBatch spriteBatch;

        /// <summary>
        /// Length of the running countdown in seconds; only Start sets it, separate from the public
        /// Duration.
        /// </summary>
        private float duration;
        /// <summary>
        /// Seconds elapsed in the countdown; it only advances while the timer is enabled and the
        /// match is not paused.
        /// </summary>
        private float progress;
        /// <summary>
        /// Share of the current second still left, from 1 at its start down toward 0; it drives the
        /// timer text alpha and the tick detection.
        /// </summary>
        private float transition;
        /// <summary>
        /// Transition from the previous Update; a rise over it marks the start of a new second.
        /// </summary>
        private float lastTransition;
        private String text;
        private bool timerEnabled;

        private SpriteFont timerFont;
        /// <summary>
        /// Placed once from the first measured text; Vector2.Zero means not yet placed, so later
        /// text of another width keeps the same top-left point.
        /// </summary>
        private Vector2 timerPosition;
        private Color textColor;

        public event EventHandler TimerExpired;

        /// <summary>
        /// The setter fills the text before PerformLayout so the layout measures the new message,
        /// and calls Reset last because the timer position is taken from the laid-out bounds.
        /// </summary>
        public End End
        {
            get { return this.currentEnd; }
            set
            {
                this.currentEnd = value;
                UpdateDialogContent(this.currentEnd);
                this.dialog.PerformLayout();
                Reset();
            }
        }

        public Color BackColor
        {
            get { return this.dialog.BackColor; }
            set { this.dialog.BackColor = value; }
        }

        /// <summary>
        /// Seconds each Reset starts the countdown from; changing it has no effect on a running
        /// countdown until the next Reset.
        /// </summary>
        public float Duration { get; set; }
        public SoundEffect TickSound { get; set; }
        /// <summary>
        /// Ticks play only while the displayed whole seconds are at or below this value; zero turns
        /// ticking off.
        /// </summary>
        public int TickStart { get; set; }

        public EndCompleteScreen()
        {
            // Drawn over the screen beneath it and takes no input itself.
            IsPopup = true;
            AcceptsInput = false;
            this.dialog = new EndCompleteDialog();
            // White at 40% alpha; the BackColor property reads and replaces this.
            this.dialog.BackColor = Color.White.WithAlpha(0.4f);
        }

        public override void LoadContent()
        {
            this.textColor = new Color(0.1f, 0.1f, 0.1f);
            this.spriteBatch = new SpriteBatch(ScreenManager.GraphicsDevice);
            this.timerFont = ScreenManager.DefaultFont;

            this.dialog.TitleColor = this.textColor;
            this.dialog.GraphicsDevice = Game.GraphicsDevice;
            this.dialog.SpriteBatch = this.spriteBatch;
            this.dialog.Controller = ControllingPlayer;
            this.dialog.RightAlignLabels = true;
            this.dialog.Corner = Game.Content.Load<Texture2D>("corner-15x15");
            this.dialog.Blank = Game.Content.Load<Texture2D>("blank");
            this.dialog.Style.Visibility = 1.0f;
            this.dialog.Style.Font = this.ScreenManager.DefaultFont;
            this.dialog.Style.Padding = new Vector4(15);
            this.dialog.Style.ForeColor = this.textColor;
            this.dialog.Spacing = 0;
            Rectangle titleSafeArea = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;
            // The dialog is one third as wide as the title-safe area.
            this.dialog.Style.Width = titleSafeArea.Width / 3;
        }

        /// <summary>
        /// Non-positive values are ignored, leaving the timer fields as they were. Example: 5.3
        /// seconds shows 6 and sets transition to 1 - 0.3 = 0.7.
        /// </summary>
        private void Start(float seconds)
        {
            if (seconds > 0)
            {
                this.duration = seconds;
                this.progress = 0;

                UpdateTimerText(string.Format(
                    Resources.EndComplete_TimerFormat,
                    (int)Math.Ceiling(seconds)));

                this.transition = 1 - (this.duration % 1);
                this.lastTransition = this.transition;

                this.timerEnabled = true;
            }
        }

        /// <summary>
        /// A transition of 1 gives the waiting text the same alpha as the start of each second.
        /// </summary>
        private void Stop()
        {
            this.timerEnabled = false;
            this.transition = 1;
            UpdateTimerText(Resources.EndComplete_Waiting);
        }

        private void UpdateTimerText(string value)
        {
            this.text = value;

            Vector2 size = this.timerFont.MeasureString(this.text);

            // Needs the dialog bounds already laid out, which the End setter ensures before Reset
            // reaches here. Padding Z and W are used as the right and bottom padding.
            if (this.timerPosition == Vector2.Zero)
            {
                var bounds = this.dialog.Bounds;
                this.timerPosition = new Vector2();
                this.timerPosition.X = bounds.Right - this.dialog.Style.Padding.Z - size.X;
                this.timerPosition.Y = bounds.Bottom - this.dialog.Style.Padding.W - size.Y;
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (this.timerEnabled && !ScreenManager.Current.MatchManager.IsPaused)
            {
                float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
                this.progress += elapsedTime;

                if (this.progress >= this.duration)
                {
                    Stop();
                }
                else
                {
                    // Example: duration 10 and progress 7.2 give ceil(2.8) = 3.
                    int time = (int)Math.Ceiling(this.duration - this.progress);
                    UpdateTimerText(string.Format(Resources.EndComplete_TimerFormat, time));

                    // At progress 7.2 this is 0.8; when progress passes 8.0 it jumps from near 0
                    // back to near 1, which the check below sees as a new second.
                    this.transition = 1 - (this.progress % 1);

                    // With duration 10 and TickStart 3, ticks play on the frames where the display
                    // turns to 3, 2 and 1.
                    if (this.transition > this.lastTransition && TickStart != 0 && TickStart >= time && TickSound != null)
                    {
                        TickSound.Play();
                    }

                    this.lastTransition = this.transition;
                }
            }

            // This stays true on every Update after expiry, so the event repeats each frame until
            // Reset starts a new countdown.
            if (!this.timerEnabled && progress >= this.duration)
            {
                if (this.TimerExpired != null)
                {
                    this.TimerExpired(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The winner is the team with the highest positive score. Ties keep the first team met in
        /// Keys order because the comparison is strictly greater. A top score of 0 picks the
        /// blank-end message for the match type. Otherwise one point and several points use
        /// separate format strings, and Traditional matches further split steals from ordinary
        /// scores. Each format gets the winner's skip name and the points.
        /// </summary>
        private void UpdateDialogContent(End end)
        {
            MatchManagerBase matchManager = ScreenManager.MatchManager;
            int maxscore = 0;
            int score;
            Team winner = null;

            foreach (Team team in end.Score.Keys)
            {
                score = end.Score[team];

                if (score > maxscore)
                {
                    maxscore = score;
                    winner = team;
                }
            }

            if (maxscore == 0)
            {
                switch (matchManager.MatchType)
                {
                    case MatchType.Traditional:
                        {
                            dialog.Text = Resources.EndComplete_Blank_Traditional;
                            break;
                        }
                    case MatchType.Targets:
                        {
                            dialog.Text = Resources.EndComplete_Blank_Targets;
                            break;
                        }
                    case MatchType.Skins:
                        {
                            dialog.Text = Resources.EndComplete_Blank_Skins;
                            break;
                        }
                }
            }
            else
            {
                if (winner != null)
                {
                    if (maxscore == 1)
                    {
                        switch (matchManager.MatchType)
                        {
                            case MatchType.Traditional:
                                {
                                    if (end.Score.IsSteal)
                                    {
                                        dialog.Text = string.Format(Resources.EndComplete_SingleStealFormat_Traditional, winner.GetSkipName(), maxscore);
                                    }
                                    else
                                    {
                                        dialog.Text = string.Format(Resources.EndComplete_SingleScoreFormat_Traditional, winner.GetSkipName(), maxscore);
                                    }
                                    break;
                                }
                            case MatchType.Targets:
                                {
                                    dialog.Text = string.Format(Resources.EndComplete_SingleScoreFormat_Targets, winner.GetSkipName(), maxscore);
                                    break;
                                }
                            case MatchType.Skins:
                                {
                                    dialog.Text = string.Format(Resources.EndComplete_SingleScoreFormat_Skins, winner.GetSkipName(), maxscore);
                                    break;
                                }
                        }
                    }
                    else
                    {
                        switch (matchManager.MatchType)
                        {
                            case MatchType.Traditional:
                                {
                                    if (end.Score.IsSteal)
                                    {
                                        dialog.Text = string.Format(Resources.EndComplete_MultiStealFormat_Traditional, winner.GetSkipName(), maxscore);
                                    }
                                    else
                                    {
                                        dialog.Text = string.Format(Resources.EndComplete_MultiScoreFormat_Traditional, winner.GetSkipName(), maxscore);
                                    }
                                    break;
                                }
                            case MatchType.Targets:
                                {
                                    dialog.Text = string.Format(Resources.EndComplete_MultiScoreFormat_Targets, winner.GetSkipName(), maxscore);
                                    break;
                                }
                            case MatchType.Skins:
                                {
                                    dialog.Text = string.Format(Resources.EndComplete_MultiScoreFormat_Skins, winner.GetSkipName(), maxscore);
                                    break;
                                }
                        }
                    }
                }
            }

            this.dialog.Text += "\n"; // Add trailing linebreak
        }

        /// <summary>
        /// Sorting and blending are set once here for both the dialog and the timer text, which
        /// share this SpriteBatch.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            this.spriteBatch.Begin(
                SpriteSortMode.BackToFront, 
                BlendState.NonPremultiplied);

            this.dialog.Draw(gameTime);

            if (this.text != null)
            {
                // The input runs from 0.4 to 1.0: a transition of 1 gives 1.0 and a transition of
                // 0.5 gives 0.7, so the text dims toward the end of each second.
                float alpha = TransitionManager.Cubic(0.4f + (this.transition * 0.6f));

                this.spriteBatch.DrawString(
                    ScreenManager.DefaultFont,
                    this.text,
                    this.timerPosition,
                    this.textColor.WithAlpha(alpha));
            }
            
            this.spriteBatch.End();
        }

        /// <summary>
        /// Forces the screen into its fully shown state before the countdown restarts.
        /// </summary>
        internal void Reset()
        {
            TransitionPosition = 1.0f;
            State = ScreenState.Showing;
            Start(Duration);
        }

        /// <summary>
        /// Pins the dialog to the bottom-right corner of the title-safe area, whatever position the
        /// base layout chose; the timer text is anchored inside these bounds.
        /// </summary>
        private class EndCompleteDialog : AlertDialog
        {
            protected override void AdjustPosition(ref Rectangle bounds)
            {
                Rectangle safeArea = ScreenManager.Current.GraphicsDevice.Viewport.TitleSafeArea;
                bounds.X = safeArea.Right - bounds.Width;
                bounds.Y = safeArea.Bottom - bounds.Height;
            }
        }
    }
}
