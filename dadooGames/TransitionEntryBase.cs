/*
 * Chains three transitions on the TransitionManager. Start begins the Starting one, and each
 * completion handler switches the state and starts the next phase, keeping the new id in
 * transition. Update copies the current value from the manager. TransitionManager must be set
 * before Start, and the manager's own Update is what advances the phases.
 */
using System;

namespace dadooGames
{
    /// <summary>
    /// A pooled item that runs three timed phases through its TransitionManager: Starting (its value
    /// rises from 0 to 1), Showing (1) and Ending (falls from 1 to 0), then it is Complete and no
    /// longer alive.
    /// </summary>
    public abstract class TransitionEntryBase : IPoolable
    {
        /// <summary>
        /// The handlers are built once here and reused on every Start.
        /// </summary>
        private readonly EventHandler started;
        private readonly EventHandler shown;
        private readonly EventHandler ended;
        /// <summary>
        /// The id of the current phase's transition; null once the entry is Complete.
        /// </summary>
        private int? transition;
        private float showingMs;
        private float endingMs;

        protected TransitionEntryBase()
        {
            // A new entry reads as Complete, so its Update gives 0 until Start.
            TransitionState = TransitionState.Complete;
            started = delegate(object sender, EventArgs e)
            {
                TransitionState = TransitionState.Showing;
                transition = TransitionManager.SetTransition(showingMs, shown);
            };
            shown = delegate(object sender, EventArgs e)
            {
                TransitionState = TransitionState.Ending;
                // A reversed transition makes the value fall from 1 to 0.
                transition = TransitionManager.SetTransition(endingMs, true, ended);
            };
            ended = delegate(object sender, EventArgs e)
            {
                TransitionState = TransitionState.Complete;
                transition = null;
                // Clearing the flag lets a Pool hand the entry out again.
                IsAlive = false;
            };
        }

        public TransitionManager TransitionManager { get; set; }

        public TransitionState TransitionState { get; private set; }

        /// <summary>
        /// The value within the current phase, as of the last <see cref="Update"/>.
        /// </summary>
        public float TransitionValue { get; private set; }

        public bool IsAlive { get; set; }

        public void Start(float startingMs, float showingMs, float endingMs)
        {
            this.showingMs = showingMs;
            this.endingMs = endingMs;
            TransitionState = TransitionState.Starting;
            TransitionValue = 0f;
            transition = TransitionManager.SetTransition(startingMs, started);
        }

        public void Update()
        {
            switch (TransitionState)
            {
                case TransitionState.Starting:
                case TransitionState.Ending:
                    // For example, 100 ms into a 200 ms Starting phase, the manager's last Update
                    // gives 0.5.
                    TransitionValue = TransitionManager[transition.Value];
                    break;
                case TransitionState.Showing:
                    TransitionValue = 1f;
                    break;
                default:
                    TransitionValue = 0f;
                    break;
            }
        }
    }
}
