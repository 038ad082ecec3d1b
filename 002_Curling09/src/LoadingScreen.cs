using System;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Threading;
using Microsoft.Xna.Framework.Net;
using dadooGames.UI;

namespace Curling09
{
	/// <summary>
	/// Light colored box with rotating spinner.
	/// </summary>
	class LoadingScreen : GameScreen
	{
		#region Public Properties

        /// <summary>
        /// Gets/sets the spinner color. Default: White
        /// </summary>
        public Color ForeColor { get; set; }

        /// <summary>
        /// Gets/sets the dialog background color.
        /// </summary>
        public Color BackColor
        {
            get { return dialog.BackColor; }
            set { dialog.BackColor = value; }
        }

        /// <summary>
        /// Gets/sets the padding around the spinner. Default: 10
        /// </summary>
        public int Padding { get; set; }

        /// <summary>
        /// Gets/sets the spinner speed.
        /// </summary>
        public float SpinSpeed { get; set; }

        /// <summary>
        /// Minimum amount of time to wait to show message while loading. 
        /// Default 1 second
        /// </summary>
        public TimeSpan MinimumWait { get; set; }

        #endregion

        #region Events
        /// <summary>
        /// Called right before loading is complete
        /// </summary>
        public event EventHandler LoadCompleting;
        #endregion //Events

        #region Initialization

        /// <summary>
        /// The constructor is private: loading screens should
        /// be activated via the static Load method instead.
        /// </summary>
        private LoadingScreen(bool slow, GameScreen[] screens)
        {
            //initialize properties
            loadingIsSlow = slow;
            screensToLoad = screens;
            MinimumWait = TimeSpan.FromSeconds(1);
            ForeColor = Color.White;
            Padding = 10;
            SpinSpeed = 8;

            dialog = new Dialog();
            dialog.BackColor = DrawingHelper.Blue;

            // Slow loads get a worker thread that keeps updating the network session while the
            // main thread is blocked in Update loading the new screens. It no longer draws: the GL
            // device draws only on the game thread, so the spinner frame drawn last stays up.
            if (loadingIsSlow)
            {
                backgroundThread = new Thread(BackgroundWorkerThread) { IsBackground = true };
                backgroundThreadExit = new ManualResetEvent(false);

                graphicsDevice = ScreenManager.GraphicsDevice;

                if (ScreenManager.MatchManager != null)
                {
                    networkSession = ScreenManager.MatchManager.NetworkSession;
                }
            }
        }

        public override void LoadContent()
        {
            spriteBatch = new SpriteBatch(Game.GraphicsDevice);

            //create screen center
            screenCenter = new Vector2();
            // Integer division before the float assignment, so a 1280x720 viewport gives (640,
            // 360) and an odd width of 1281 also gives 640.
            screenCenter.X = Game.GraphicsDevice.Viewport.Width / 2;
            screenCenter.Y = Game.GraphicsDevice.Viewport.Height / 2;

            //create the spinner texture and the center point
            spinner = Game.Content.Load<Texture2D>("spinner");
            spinnerOffset = new Vector2();
            // Centering the origin makes the spinner rotate about its middle instead of its
            // top-left corner.
            spinnerOffset.X = spinner.Width / 2;
            spinnerOffset.Y = spinner.Height / 2;

            dialog.SpriteBatch = spriteBatch;
            dialog.GraphicsDevice = Game.GraphicsDevice;

            dialog.Corner = Game.Content.Load<Texture2D>("corner-15x15");
            dialog.Blank = ScreenManager.Blank;

            dialog.Style.Visibility = 1;
            // Padding is added once to each dimension, not per side: a 64-pixel spinner with
            // Padding 10 gives a 74x74 dialog.
            dialog.Style.Width = spinner.Width + Padding;
            dialog.Style.Height = spinner.Height + Padding;

            dialog.PerformLayout();
        }

        #endregion

        #region Update and Draw

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            // This builds up over every frame the screen is alive, so the time already spent
            // fading other screens out counts toward MinimumWait.
            elapsedTime += gameTime.ElapsedGameTime;

            // Once all other screens are gone, use the remaining time to draw
            // a loading notification, then actually load the new screens.
            if (otherScreensAreGone)
            {
                Stopwatch timer = Stopwatch.StartNew();

                if (backgroundThread != null)
                {
                    // Background frames continue from this time, so the spinner angle does not
                    // jump when the worker takes over drawing.
                    loadStartTime = gameTime;

                    // A Thread can only be started once. This block relies on RemoveScreen below
                    // so it never runs a second time.
                    backgroundThread.Start();
                }

                // Make sure we only call LoadContent once.
                ScreenManager.RemoveScreen(this);


                // Null entries are skipped, so callers may pass null for screens they only
                // sometimes need.
                foreach (GameScreen screen in screensToLoad)
                {
                    if (screen != null)
                    {
                        ScreenManager.AddScreen(screen, ControllingPlayer);
                    }
                }

                // Once the load has finished, we use ResetElapsedTime to tell
                // the game timing mechanism that we have just finished a very 
                // long frame, and that it should not try to catch up.
                elapsedTime += timer.Elapsed;
                // The blocking load time is added, so the sleep below only covers what is left.
                // With 100 ms of earlier frames and a 400 ms load, a 1 s MinimumWait sleeps 500
                // ms.
                timer.Stop();

                // The static flag means InitialLoad fires once per process. It fires after the new
                // screens are added and before LoadCompleting.
                if (!HasPerformedFirstLoad)
                {
                    HasPerformedFirstLoad = true;
                    if (InitialLoad != null) { InitialLoad(this, EventArgs.Empty); }
                }

                // for pre-any loading procedures
                if (LoadCompleting != null) { LoadCompleting(this, EventArgs.Empty); }

                if (loadingIsSlow)
                {
                    // Runs while the worker is still showing the spinner, so the collection pause
                    // is not visible to the new screens.
                    GC.Collect();
                }

                /////////////////
                // force DrawWhileLoading to run until this thread is complete
                // so the main thread never gets drawn by the new screens
                if (loadingIsSlow && MinimumWait > elapsedTime)
                {
                    // Casting to int drops any fractional milliseconds.
                    Thread.Sleep((int)(MinimumWait - elapsedTime).TotalMilliseconds);
                }
                if (backgroundThread != null)
                {
                    // Set makes WaitOne return true and ends the worker loop. Join must finish
                    // before the main thread goes on, so the worker never calls Draw or Present at
                    // the same time as the new screens.
                    backgroundThreadExit.Set();
                    backgroundThread.Join();
                    backgroundThreadExit.Close();
                }
                ////////////////

                ScreenManager.Game.ResetElapsedTime();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // If we are the only active screen, that means all the previous screens
            // must have finished transitioning off. We check for this in the Draw
            // method, rather than in Update, because it isn't enough just for the
            // screens to be gone: in order for the transition to look good we must
            // have actually drawn a frame without them before we perform the load.
            if ((State == ScreenState.Visible) && (ScreenManager.ScreenCount == 1))
            {
                otherScreensAreGone = true;
            }

            // The gameTime parameter contains multiple time values. We can check
            // TotalGameTime if we want to know the total time since the game
            // started running, or ElapsedGameTime if we want to know how long
            // it has been since the previous Draw call.

            if (loadingIsSlow)
            {
                // Drawing only happens on slow loads. A fast load draws nothing here.
                ScreenManager.GraphicsDevice.Clear(Color.Black);

                // SpinSpeed is in radians per second. At the default of 8, that is about 1.27
                // turns per second.
                rotation = (float)gameTime.TotalGameTime.TotalSeconds * SpinSpeed;

                // Immediate mode draws in call order, so the spinner lands on top of the dialog.
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);

                dialog.Draw(gameTime);

                spriteBatch.Draw(spinner, screenCenter, new Rectangle?(), ForeColor, rotation, spinnerOffset, 1.0f, SpriteEffects.None, 0);

                spriteBatch.End();
            }
        }

        #endregion

        #region Load Methods

        /// <summary>
        /// Loading thread
        /// </summary>
        private void BackgroundWorkerThread()
        {
            long lastTime = Stopwatch.GetTimestamp();
            // A 33 ms wait gives roughly 30 frames per second. WaitOne returns false on timeout
            // and true once the exit event is set.
            const int millisecondsPerFrame = 33;

            // Update 30 times per second until the
            // load is complete
            while (!backgroundThreadExit.WaitOne(millisecondsPerFrame, false))
            {
                UpdateNetworkSession();
            }
        }

        /// <summary>
        /// Draws the screen while the game is loading
        /// </summary>
        /// <param name="gameTime"></param>
        private void DrawWhileLoading(GameTime gameTime)
        {
            // Any failure while drawing drops the device, so later frames skip drawing instead of
            // throwing on the worker thread.
            if (graphicsDevice == null || graphicsDevice.IsDisposed) { return; }

            try
            {
                Draw(gameTime);
                // No Game.Draw runs while the main thread is blocked, so the frame has to be
                // presented here.
                graphicsDevice.Present();
            }
            catch
            {
                graphicsDevice = null;
            }
        }


        /// <summary>
        /// Gets the simulated game time
        /// </summary>
        /// <param name="lastTime"></param>
        /// <returns></returns>
        private GameTime GetGameTime(ref long lastTime)
        {
            long now = Stopwatch.GetTimestamp();
            long ticks = now - lastTime;
            lastTime = now;

            // Stopwatch ticks are converted to TimeSpan ticks, which are 100 ns each. With a
            // frequency of 3,000,000, a count of 99,000 becomes 330,000 TimeSpan ticks, or 33 ms.
            // Multiplying before dividing keeps the precision.
            TimeSpan elapsedTime = TimeSpan.FromTicks(ticks * TimeSpan.TicksPerSecond / Stopwatch.Frequency);

            gameTimeTotal += elapsedTime;

            return new GameTime(loadStartTime.TotalGameTime + gameTimeTotal, elapsedTime);
        }

        private void UpdateNetworkSession()
        {
            if (networkSession == null || networkSession.SessionState == NetworkSessionState.Ended)
            {
                return;
            }

            try
            {
                // Any exception drops the session, so the worker stops updating it for the rest of
                // the load.
                networkSession.Update();
            }
            catch
            {
                networkSession = null;
            }
        }


        /// <summary>
        /// Activates the loading screen.
        /// </summary>
        public static void Load(bool loadingIsSlow, PlayerIndex? controllingPlayer, params GameScreen[] screensToLoad)
        {
            Load(loadingIsSlow, controllingPlayer, (EventHandler)null, screensToLoad);
        }

        /// <summary>
        /// Activates the loading screen.
        /// </summary>
        public static void Load(bool loadingIsSlow, PlayerIndex? controllingPlayer, EventHandler completingCallback, params GameScreen[] screensToLoad)
        {
            // Tell all the current screens to transition off.
            foreach (GameScreen screen in ScreenManager.Current.Screens)
            {
                // Screens only begin transitioning off here. Draw waits until the loading screen
                // is the only one left.
                screen.Exit();
            }

            // Create and activate the loading screen.
            LoadingScreen loadingScreen = new LoadingScreen(loadingIsSlow, screensToLoad);
            // Adding a null handler leaves the event unchanged, so the overload without a callback
            // works.
            loadingScreen.LoadCompleting += completingCallback;

            ScreenManager.Current.AddScreen(loadingScreen, controllingPlayer);
        }

        #endregion //Load Methods

        #region fields and properties

        bool loadingIsSlow;
        bool otherScreensAreGone;

        GameScreen[] screensToLoad;

        GraphicsDevice graphicsDevice;
        NetworkSession networkSession;
        GameTime loadStartTime;
        TimeSpan gameTimeTotal;
        Thread backgroundThread;
        EventWaitHandle backgroundThreadExit;

        Texture2D spinner;
        SpriteBatch spriteBatch;
        Vector2 spinnerOffset;
        Vector2 screenCenter;
        Dialog dialog;
        float rotation;
        TimeSpan elapsedTime;

        #endregion //fields and properties

        #region InitialLoad Events
        // hack to allow the first actual load to load some extra content
        // for every other attempt to load content the bonus is not needed

        private static bool HasPerformedFirstLoad = false;

        /// <summary>
        /// Called for the first ever load and only once
        /// </summary>
        internal static event EventHandler InitialLoad;
        #endregion
    }
}
