/*
 * Tests gamepad input with thumbstick directions treated as thresholded buttons: the right stick
 * is chosen when the button has any right-stick direction bit, else the left, and the matching
 * axis is compared with the threshold; IsThumbstickButtonUp is its exact negation.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace dadooGames
{
    /// <summary>
    /// Reads a thumbstick direction as a button that is down once the stick is pushed past a
    /// threshold; other buttons read as the state has them.
    /// </summary>
    public static class GamePadStateExtensions
    {
        /// <summary>
        /// A button with any of these bits reads the right stick; all others read the left.
        /// </summary>
        private const Buttons RightThumbstick = Buttons.RightThumbstickLeft | Buttons.RightThumbstickRight |
            Buttons.RightThumbstickUp | Buttons.RightThumbstickDown;

        public static bool IsThumbstickButtonDown(this GamePadState state, Buttons button, float threshold)
        {
            Vector2 stick = (button & RightThumbstick) != 0 ? state.ThumbSticks.Right : state.ThumbSticks.Left;
            switch (button)
            {
                case Buttons.LeftThumbstickLeft:
                case Buttons.RightThumbstickLeft:
                    // Comparisons are strict: with threshold 0.5, X at -0.6 is down but -0.5 is
                    // not; Y grows upward, as the Up case shows.
                    return stick.X < -threshold;
                case Buttons.LeftThumbstickRight:
                case Buttons.RightThumbstickRight:
                    return stick.X > threshold;
                case Buttons.LeftThumbstickUp:
                case Buttons.RightThumbstickUp:
                    return stick.Y > threshold;
                case Buttons.LeftThumbstickDown:
                case Buttons.RightThumbstickDown:
                    return stick.Y < -threshold;
                default:
                    return state.IsButtonDown(button);
            }
        }

        public static bool IsThumbstickButtonUp(this GamePadState state, Buttons button, float threshold)
        {
            return !state.IsThumbstickButtonDown(button, threshold);
        }
    }
}
