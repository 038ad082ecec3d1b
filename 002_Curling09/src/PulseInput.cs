using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Curling09
{
    /// <summary>
    /// Defines a "pulse" input mechanism used for precision control
    /// </summary>
    public class PulseInput
    {
        #region Members

        /// <summary>
        /// Time left before another pulse is accepted. It counts down only while it is above zero.
        /// </summary>
        private TimeSpan pulseExpiry;
        private GamePadState previousState;

        #endregion

        public event EventHandler Pulse;

        /// <summary>
        /// Gets the value
        /// </summary>
        public float Value { get; protected set; }

        /// <summary>
        /// Gets or sets the value to add to the current value in the event a pulse action occurs
        /// </summary>
        public float? PulseValue { get; set; }

        /// <summary>
        /// Gets or sets the value to subtract from the current value when a pulse
        /// action is not taking place.
        /// </summary>
        public float? DecayValue { get; set; }

        /// <summary>
        /// Gets or sets the minimum interval between which pulses can occur.
        /// </summary>
        public TimeSpan MinimumInterval { get; set; }

        /// <summary>
        /// Gets or sets the index of the controller where pulse input is originating.
        /// </summary>
        public PlayerIndex Controller { get; set; }

        /// <summary>
        /// Gets or sets the button on the controller which will cause a pulse action
        /// </summary>
        public Buttons? Button { get; set; }

        /// <summary>
        /// Gets or sets whether pulse input is enabled
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Initializes a new instance
        /// </summary>
        public PulseInput()
        {
            Value = 0;
            MinimumInterval = TimeSpan.Zero;
        }

        /// <summary>
        /// Updates the pulse input
        /// </summary>
        /// <param name="gameTime">The game time</param>
        public void Update(GameTime gameTime)
        {
            // Both values must be set, because Update adds one and subtracts the other.
            if (PulseValue == null || DecayValue == null)
                throw new InvalidOperationException("PulseValue and DecayValue must be set prior to this action");

            var state = GamePad.GetState(Controller);
            bool pulsed = false;
            if (pulseExpiry > TimeSpan.Zero)
                pulseExpiry -= gameTime.ElapsedGameTime;

            if (Enabled && pulseExpiry <= TimeSpan.Zero)
            {
                // A held button does not repeat. A pulse needs an up-to-down change between two
                // consecutive updates.
                if (Button != null && state.IsButtonDown(Button.Value))
                {
                    // Check that the button was just pressed (transistion from up)
                    if (previousState.IsButtonUp(Button.Value))
                    {
                        pulsed = true;
                        pulseExpiry = MinimumInterval;
                        // Value stays within 0 to 1. For example, 0.9 plus a pulse value of 0.25
                        // gives 1.
                        Value = MathHelper.Clamp(Value + PulseValue.Value, 0, 1f);

                        OnPulse();
                    }
                }
            }

            // Decay the value if no pulse was performed
            if (!pulsed && Value > 0)
            {
                Value = MathHelper.Clamp(Value - DecayValue.Value, 0, 1f);
            }

            // The state is stored even while disabled or cooling down, so a button held across
            // those periods does not count as a new press.
            previousState = state;
        }

        protected void OnPulse()
        {
            if (Pulse != null)
                Pulse(this, EventArgs.Empty);
        }
    }
}
