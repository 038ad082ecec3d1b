/*
 * Produces shots for a computer player on a background thread. Enabling the component signals
 * performShot. The worker thread then wakes, waits one second, asks Agent for a shot, stores it
 * and raises InputAvailable. The game thread polls that flag and calls GetInputAndReset to take
 * the shot and clear the flag. Agent must be set before enabling, and each enable yields one shot
 * because the event resets itself when it wakes the thread.
 */
using System;
using dadooGames;
using Microsoft.Xna.Framework;
using System.Threading;
using Microsoft.Xna.Framework.Graphics;
using Curling09.Data;
using Curling09.AI;

namespace Curling09
{
    public class AIShotInfoProvider : ShotInfoProviderBase
    {
        /// <summary>
        /// The worker thread writes this flag and the game thread reads it, hence volatile.
        /// </summary>
        private volatile bool inputAvailable = false;
        private Thread thread;
        private ShotInfo shotInfo;
        private AutoResetEvent performShot;
        private Vector2 position;

        private SpriteFont font;
        private const string OUTPUT = "Thinking...";

        #region Properties

        public override bool InputAvailable
        {
            get { return inputAvailable; }
            protected set { inputAvailable = value; }
        }

        public PlayerIndex PlayerIndex { get; set; }
        public CurlingAgentBase Agent { get; set; }
        
        #endregion

        #region Construction

        public AIShotInfoProvider(Game game)
            : base(game)
        {
            // Starts unsignaled, so the thread blocks until the first enable.
            performShot = new AutoResetEvent(false);

            thread = new Thread(new ThreadStart(ShootingThread));
            thread.IsBackground = true;
            thread.Start();

            // The base constructor disables the component before this handler is attached, so
            // construction requests no shot; only a change to enabled does.
            EnabledChanged += new EventHandler<EventArgs>((sender, args) =>
                {
                    if (Enabled)
                        performShot.Set();
                });
        }

        #endregion

        #region Input

        public override ShotInfo GetInputAndReset()
        {
            // shotInfo is not cleared, so this returns the most recent shot even when none is
            // pending.
            Reset();
            return (shotInfo);
        }

        public override void Reset()
        {
            base.Reset();
            
            inputAvailable = false;
        }

        private void ShootingThread()
        {
            while (true)
            {
                performShot.WaitOne();

                Thread.Sleep(1000);
                shotInfo = Agent.Shoot();
                inputAvailable = true;
            }
        }

        #endregion

        #region Draw

        public SpriteBatch SpriteBatch { get; set; }

        protected override void LoadContent()
        {
            font = Game.Content.Load<SpriteFont>(@"Fonts/font2");

            var rect = Game.GraphicsDevice.Viewport.TitleSafeArea;
            position = new Vector2(rect.X, rect.Y + 450);
        }

        public override void Draw(GameTime gameTime)
        {
        }

        #endregion
    }
}
