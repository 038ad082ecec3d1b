/*
 * A tutorial step that completes once Milliseconds of game time have passed since Activate.
 */
using System;
using Microsoft.Xna.Framework;

namespace Curling09
{
    public class TimerTutorialStep : ITutorialStep
    {
        private TimeSpan elapsed;
        private TimeSpan duration;

        public PlayerIndex? ControllingPlayer
        {
            get;
            set;
        }

        public bool IsComplete
        {
            get;
            protected set;
        }

        public bool Repeat
        {
            get;
            protected set;
        }

        public float Milliseconds
        {
            get;
            set;
        }

        public void Activate()
        {
            // Milliseconds is read only here, so changing it after Activate has no effect until
            // the next Activate; a value of 0 completes the step on the first Update.
            this.duration = TimeSpan.FromMilliseconds(this.Milliseconds);
            this.elapsed = TimeSpan.Zero;
        }

        public void Update(GameTime gameTime)
        {
            if (!this.IsComplete)
            {
                this.elapsed += gameTime.ElapsedGameTime;
                if (this.elapsed >= this.duration)
                    IsComplete = true;
            }
        }

        public virtual void Reset()
        {
            // Elapsed time is not cleared here; only Activate sets it back to zero.
            this.IsComplete = false;
            this.Repeat = false;
        }
    }
}
