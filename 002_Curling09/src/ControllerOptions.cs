/*
 * Optional controller preferences. Each nullable flag is null when unset, as in the shared Empty
 * instance.
 */
namespace Curling09
{
    public class ControllerOptions
    {
        public static readonly ControllerOptions Empty = new ControllerOptions();

        public bool? InvertYAxis { get; set; }

        public bool? MoveWithRightThumbStick { get; set; }

        public bool? DisableVibration { get; set; }
    }
}
