using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace dadooGames
{
    /// <summary>
    /// Maps a transition's progress (0 to 1) to the value it shows.
    /// </summary>
    public delegate float TransitionFunction(float t);

    /// <summary>
    /// The phase of a transition. A <see cref="TransitionEntryBase"/> runs Starting, Showing, Ending,
    /// then Complete; an award pop-up runs FadeIn, Expanding, Showing, FadeOut.
    /// </summary>
    public enum TransitionState
    {
        Starting,
        FadeIn,
        Expanding,
        Showing,
        FadeOut,
        Ending,
        Complete
    }

    /// <summary>
    /// Runs timed transitions from 0 to 1 (or from 1 to 0 when reversed) on the real clock, and holds
    /// the easing functions that map a transition's value.
    /// </summary>
    public class TransitionManager
    {
        private class Transition
        {
            public double Start;
            public float Duration;
            public bool Reverse;
            public EventHandler Completed;
            public float Value;
        }

        private readonly Dictionary<int, Transition> transitions = new Dictionary<int, Transition>();
        private readonly List<int> completed = new List<int>();
        private readonly Stopwatch clock = Stopwatch.StartNew();
        private int lastId;

        /// <summary>
        /// The current value of a running transition, as of the last <see cref="Update"/>.
        /// </summary>
        public float this[int id]
        {
            get { return transitions[id].Value; }
        }

        public int SetTransition(float milliseconds, EventHandler completed)
        {
            return SetTransition(milliseconds, false, completed);
        }

        /// <summary>
        /// Starts a transition over the given time and returns its id. Its value runs from 0 to 1, or
        /// from 1 to 0 when reversed; once it is done, it is dropped and completed is raised.
        /// </summary>
        public int SetTransition(float milliseconds, bool reverse, EventHandler completed)
        {
            Transition transition = new Transition();
            transition.Start = clock.Elapsed.TotalMilliseconds;
            transition.Duration = milliseconds;
            transition.Reverse = reverse;
            transition.Completed = completed;
            transition.Value = reverse ? 1f : 0f;
            transitions.Add(++lastId, transition);
            return lastId;
        }

        /// <summary>
        /// Advances every transition to the clock and raises completed for those that are done.
        /// </summary>
        public void Update()
        {
            double now = clock.Elapsed.TotalMilliseconds;
            foreach (KeyValuePair<int, Transition> pair in transitions)
            {
                Transition transition = pair.Value;
                float progress = 1f;
                if (transition.Duration > 0)
                    progress = (float)Math.Min(1, (now - transition.Start) / transition.Duration);
                transition.Value = transition.Reverse ? 1f - progress : progress;
                if (progress >= 1f)
                    completed.Add(pair.Key);
            }

            // The handlers may start new transitions, so they run after the walk.
            foreach (int id in completed)
            {
                Transition transition = transitions[id];
                transitions.Remove(id);
                if (transition.Completed != null)
                    transition.Completed(this, EventArgs.Empty);
            }
            completed.Clear();
        }

        public static float Linear(float t)
        {
            return t;
        }

        public static float Quadratic(float t)
        {
            return t * t;
        }

        public static float Cubic(float t)
        {
            return t * t * t;
        }

        /// <summary>
        /// Eases in with a back swing (back amount 2): dips below 0 before rising to 1, so its ease-out
        /// form overshoots 1 before settling.
        /// </summary>
        public static float Back2(float t)
        {
            return t * t * (3f * t - 2f);
        }

        /// <summary>
        /// The ease-out form of an ease-in function: fast at the start, slow at the end.
        /// </summary>
        public static float EaseOut(float t, TransitionFunction function)
        {
            return 1f - function(1f - t);
        }
    }
}
