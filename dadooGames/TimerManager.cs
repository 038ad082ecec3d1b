using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace dadooGames
{
    /// <summary>
    /// Millisecond timers on the real clock, raised from <see cref="Update"/>: a timeout fires once,
    /// an interval fires every period until it is cleared.
    /// </summary>
    public class TimerManager
    {
        private class Timer
        {
            public double Due;
            public float Interval;
            public bool Repeat;
            public EventHandler Callback;
        }

        private readonly Dictionary<int, Timer> timers = new Dictionary<int, Timer>();
        private readonly List<int> due = new List<int>();
        private readonly Stopwatch clock = Stopwatch.StartNew();
        private int lastId;

        public void SetTimeout(float milliseconds, EventHandler callback)
        {
            Add(milliseconds, false, callback);
        }

        /// <summary>
        /// Calls back every period until <see cref="ClearInterval"/>; returns the interval's id.
        /// </summary>
        public int SetInterval(float milliseconds, EventHandler callback)
        {
            return Add(milliseconds, true, callback);
        }

        public void ClearInterval(int id)
        {
            timers.Remove(id);
        }

        public void Update()
        {
            double now = clock.Elapsed.TotalMilliseconds;
            foreach (KeyValuePair<int, Timer> pair in timers)
            {
                if (pair.Value.Due <= now)
                    due.Add(pair.Key);
            }

            // Callbacks may set or clear timers, so they run after the walk.
            foreach (int id in due)
            {
                Timer timer;
                if (!timers.TryGetValue(id, out timer))
                    continue;
                if (timer.Repeat)
                    timer.Due = now + timer.Interval;
                else
                    timers.Remove(id);
                timer.Callback(this, EventArgs.Empty);
            }
            due.Clear();
        }

        private int Add(float milliseconds, bool repeat, EventHandler callback)
        {
            Timer timer = new Timer();
            timer.Due = clock.Elapsed.TotalMilliseconds + milliseconds;
            timer.Interval = milliseconds;
            timer.Repeat = repeat;
            timer.Callback = callback;
            timers.Add(++lastId, timer);
            return lastId;
        }
    }
}
