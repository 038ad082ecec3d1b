/*
 * Turns a thumb-stick flick into a shot. Each frame, Update samples the stick (the right stick
 * when left-handed) and tracks the lowest and highest Y reached. It also keeps a moving average of
 * recent Y changes and marks input available once movement turns from up to down. GetInputAndReset
 * then derives the linear force from half the Y span and clears all state for the next shot.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Curling09.Data;

namespace Curling09
{
    public class ManualShotInfoProvider : ShotInfoProviderBase
    {
        public enum Movement
        {
            None,
            Up,
            Down
        }

        /// <summary>
        /// Window size for the moving average of per-frame Y changes. A larger window smooths
        /// jitter but reacts more slowly.
        /// </summary>
        private const int NUM_SAMPLES = 5;

        private Vector2 current;
        private Vector2 previous;
        private Queue<float> dy;

        public Vector2 min;
        public Vector2 max;

        public Movement movement;
        private Movement previousMovement;

        public PlayerIndex PlayerIndex { get; set; }

        public Vector2 Position { get { return current; } }

        public ManualShotInfoProvider(Game game)
            : base(game)
        {
            dy = new Queue<float>(NUM_SAMPLES);
            previousMovement = Movement.None;
        }

        public override ShotInfo GetInputAndReset()
        {
            // Half the span between the extremes. For example, min.Y = -1 and max.Y = 1 give
            // diff.Y = 1 and a force of 400. Reset puts min and max at zero, so a stick never
            // pulled below centre adds nothing from min.
            Vector2 diff = (max - min) / 2.0f;

            ShotInfo info = new ShotInfo()
            {
                Lefthanded = this.Lefthanded,
                LinearForce = 400.0f * diff.Y
            };
            Reset();
            return info;
        }

        public override void Reset()
        {
            base.Reset();
            InputAvailable = false;

            current = previous = min = max = Vector2.Zero;
            movement = previousMovement = Movement.None;
            dy.Clear();
        }

        public override void Update(GameTime gameTime)
        {
            if (Enabled)
            {
                GamePadThumbSticks thumbSticks = GamePad.GetState(PlayerIndex, GamePadDeadZone.None).ThumbSticks;
                current = this.Lefthanded ? thumbSticks.Right : thumbSticks.Left;

                if (dy.Count == NUM_SAMPLES)
                {
                    dy.Dequeue();
                }
                // The first sample after a reset is measured from previous, which Reset sets to
                // zero.
                dy.Enqueue(current.Y - previous.Y);

                if (current.Y < min.Y)
                {
                    min.X = current.X;
                    min.Y = current.Y;
                }
                if (current.Y > max.Y)
                {
                    max.X = current.X;
                    max.Y = current.Y;

                }
               
                float avgDY = dy.Average();

                if (avgDY > 0)
                {
                    movement = Movement.Up;                    
                }
                else if (avgDY < 0)
                {
                    movement = Movement.Down;

                    // A downward trend straight after an upward one completes the flick.
                    // InputAvailable then stays true until Reset.
                    if (previousMovement == Movement.Up)
                    {
                        this.InputAvailable = true;
                    }
                }
                else if (current.Y == 0)
                {
                    // A zero average becomes None only when the stick is centred. A stick held
                    // still off centre keeps its last direction.
                    movement = Movement.None;
                }
                previousMovement = movement;
                previous = current;
            }
        }
    }
}
