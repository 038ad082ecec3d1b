using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace dadooGames
{
    /// <summary>
    /// Rumbles each player's gamepad: every vibration runs its motors (X left, Y right) for its time,
    /// overlapping ones give the strongest of each motor, and a player can switch rumble off.
    /// </summary>
    public class VibrationManager
    {
        private struct Vibration
        {
            public double Until;
            public Vector2 Motors;
        }

        private const int Players = 4;
        private readonly List<Vibration>[] vibrations = new List<Vibration>[Players];
        private readonly Vector2[] current = new Vector2[Players];
        private readonly bool[] disabled = new bool[Players];
        private readonly Stopwatch clock = Stopwatch.StartNew();

        public VibrationManager()
        {
            for (int i = 0; i < Players; i++)
                vibrations[i] = new List<Vibration>();
        }

        public void AddVibration(PlayerIndex player, int milliseconds, Vector2 motors)
        {
            if (disabled[(int)player])
                return;
            Vibration vibration = new Vibration();
            vibration.Until = clock.Elapsed.TotalMilliseconds + milliseconds;
            vibration.Motors = motors;
            vibrations[(int)player].Add(vibration);
        }

        /// <summary>
        /// Switching rumble off drops the player's vibrations, so the next Update stops the motors.
        /// </summary>
        public void SetDisabled(PlayerIndex player, bool disabled)
        {
            this.disabled[(int)player] = disabled;
            if (disabled)
                vibrations[(int)player].Clear();
        }

        public void Update()
        {
            double now = clock.Elapsed.TotalMilliseconds;
            for (int i = 0; i < Players; i++)
            {
                List<Vibration> list = vibrations[i];
                list.RemoveAll(v => v.Until <= now);
                Vector2 motors = Vector2.Zero;
                foreach (Vibration vibration in list)
                    motors = Vector2.Max(motors, vibration.Motors);
                if (motors != current[i])
                {
                    current[i] = motors;
                    GamePad.SetVibration((PlayerIndex)i, motors.X, motors.Y);
                }
            }
        }
    }
}
