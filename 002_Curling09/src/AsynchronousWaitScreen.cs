using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using dadooGames.UI;

namespace Curling09
{
    /// <summary>
    /// Represents a screen which overlays the active screens below it to display a spinner
    /// to indicate that an asynchronous process is occuring.
    /// </summary>
    public class AsynchronousWaitScreen : GameScreen
    {
        private IAsyncResult asyncResult;
        private Texture2D spinner;
        private SpriteBatch spriteBatch;
        private Vector2 spinnerOffset, screenCenter;
        private Dialog dialog;
        private TimeSpan elapsedTime;

        /// <summary>
        /// Occurs when the waiting event has completed.
        /// </summary>
        public event EventHandler<EventArgs> Completed;


        /// <summary>
        /// Gets the IAsyncResult for the operation that has completed.
        /// </summary>
        public IAsyncResult CompletedResult { get; private set; }        


        /// <summary>
        /// Gets/sets the foreground color of the spinning image.
        /// </summary>
        public Color ForeColor { get; set; }


        /// <summary>
        /// Gets/sets the background color.
        /// </summary>
        public Color BackColor
        {
            get { return dialog.BackColor; }
            set { dialog.BackColor = value; }
        }


        /// <summary>
        /// Gets/sets the size, in pixels, of the window to padd outside the spinner.
        /// </summary>
        public int Padding { get; set; }


        /// <summary>
        /// Gets/sets the speed, in radians per second, to spin.
        /// </summary>
        public float SpinSpeed { get; set; }


        /// <summary>
        /// Gets/sets the amount of minimum elapsed time that the waiting screen
        /// should show for.  This prevents the image from flickering too much
        /// before a screen transition.
        /// </summary>
        public TimeSpan MinimumWait { get; set; }


        /// <summary>
        /// Initializes a new instance of the AsynchronousWaitScreen class.
        /// </summary>
        /// <param name="result">The asynchronous operation to wait for.</param>
        public AsynchronousWaitScreen(IAsyncResult result)
        {
            this.asyncResult = result;
            this.IsPopup = true;
            this.ForeColor = Color.White;
            this.Padding = 10;
            this.SpinSpeed = 8f;
            this.MinimumWait = TimeSpan.FromSeconds(1);

            dialog = new Dialog();
            dialog.BackColor = DrawingHelper.Blue;
        }


        /// <summary>
        /// Loads the content for the waiting screen.
        /// </summary>
        public override void LoadContent()
        {
            this.spriteBatch = new SpriteBatch(this.Game.GraphicsDevice);
            screenCenter = Vector2.Zero;
            // Integer division is applied before the value is stored, so odd viewport sizes lose
            // half a pixel.
            screenCenter.X = this.Game.GraphicsDevice.Viewport.Width / 2;
            screenCenter.Y = this.Game.GraphicsDevice.Viewport.Height / 2;

            this.spinner = this.Game.Content.Load<Texture2D>("spinner");
            spinnerOffset.X = (float)(spinner.Width / 2);
            spinnerOffset.Y = (float)(spinner.Height / 2);            
            
            dialog.SpriteBatch = spriteBatch;
            dialog.GraphicsDevice = Game.GraphicsDevice;
            dialog.Corner = Game.Content.Load<Texture2D>("corner-15x15");
            dialog.Blank = ScreenManager.Blank;
            dialog.Style.Visibility = 1f;
            // Padding is added only once per axis, so it is split as half on each side of the
            // spinner.
            dialog.Style.Width = spinner.Width + Padding;
            dialog.Style.Height = spinner.Height + Padding;

            dialog.PerformLayout();
        }


        /// <summary>
        /// Updates the state of the screen of not.
        /// </summary>
        /// <param name="gameTime">Game time information.</param>
        /// <param name="otherScreenHasFocus"> True if another screen (higher in the stack) has focus.</param>
        /// <param name="coveredByOtherScreen">True if another screen is covering this one.</param>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            elapsedTime += gameTime.ElapsedGameTime;

            // Even an already-complete result waits out MinimumWait; with the default 1 s the
            // screen shows for at least one second.
            if (elapsedTime >= MinimumWait)
            {
                // A null result never completes, so the screen stays until it is exited some other
                // way.
                if ((asyncResult != null) && (asyncResult.IsCompleted == true))
                {
                    this.CompletedResult = asyncResult;
                    if (Completed != null) Completed(this, EventArgs.Empty);

                    //  Set the result to null so next time around, we won't expose a stale IAsyncResult
                    asyncResult = null;

                    this.Exit();
                }
            }
        }


        /// <summary>
        /// Draws the screen.
        /// </summary>
        /// <param name="gameTime">Game timing object.</param>
        public override void Draw(GameTime gameTime)
        {
            float rotation = (float)gameTime.TotalGameTime.TotalSeconds * SpinSpeed;
            // Immediate sort mode draws the dialog before the spinner, keeping the spinner on top.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            dialog.Draw(gameTime);
            spriteBatch.Draw(spinner, screenCenter, null, ForeColor, rotation, spinnerOffset, 1f, SpriteEffects.None, 0f);
            spriteBatch.End();
        }
    }
}
