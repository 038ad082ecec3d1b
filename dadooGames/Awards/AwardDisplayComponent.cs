using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace dadooGames.Awards
{
    /// <summary>
    /// An unlock, or a step of progress, waiting to be shown. Progress is null for an unlock.
    /// </summary>
    public struct AwardEvent
    {
        public int AwardID { get; set; }

        public int? Progress { get; set; }
    }

    /// <summary>
    /// Shows the AwardManager's unlocks and progress steps as pop-ups, one at a time in the order
    /// they came: each fades in, expands, shows for a while and fades out. A derived class lays out
    /// the current event in OnShowing and draws each phase.
    /// </summary>
    public abstract class AwardDisplayComponent : DrawableGameComponent
    {
        private const float FADE_IN_MS = 250f;
        private const float EXPANDING_MS = 400f;
        private const float SHOWING_MS = 3000f;
        private const float FADE_OUT_MS = 500f;

        private readonly Queue<AwardEvent> pending = new Queue<AwardEvent>();
        private readonly EventHandler fadedIn;
        private readonly EventHandler expanded;
        private readonly EventHandler shown;
        private readonly EventHandler fadedOut;
        private AwardManager awardManager;
        private TransitionState state;
        private int transition;

        protected AwardDisplayComponent(Game game)
            : base(game)
        {
            fadedIn = delegate(object sender, EventArgs e)
            {
                state = TransitionState.Expanding;
                transition = TransitionManager.SetTransition(EXPANDING_MS, expanded);
            };
            expanded = delegate(object sender, EventArgs e)
            {
                state = TransitionState.Showing;
                TimerManager.SetTimeout(SHOWING_MS, shown);
            };
            shown = delegate(object sender, EventArgs e)
            {
                state = TransitionState.FadeOut;
                transition = TransitionManager.SetTransition(FADE_OUT_MS, fadedOut);
            };
            fadedOut = delegate(object sender, EventArgs e)
            {
                CurrentEvent = null;
            };
        }

        /// <summary>
        /// The manager whose unlocks and progress steps are shown.
        /// </summary>
        public AwardManager AwardManager
        {
            get { return awardManager; }
            set
            {
                if (awardManager != null)
                {
                    awardManager.Unlocked -= AwardManager_Unlocked;
                    awardManager.ProgressIncrement -= AwardManager_ProgressIncrement;
                }
                awardManager = value;
                if (awardManager != null)
                {
                    awardManager.Unlocked += AwardManager_Unlocked;
                    awardManager.ProgressIncrement += AwardManager_ProgressIncrement;
                }
            }
        }

        public TransitionManager TransitionManager { get; set; }

        /// <summary>
        /// Times how long a pop-up stays fully shown.
        /// </summary>
        public TimerManager TimerManager { get; set; }

        /// <summary>
        /// Played when a progress step is shown.
        /// </summary>
        public SoundEffect ProgressSound { get; set; }

        /// <summary>
        /// Played when an unlock is shown.
        /// </summary>
        public SoundEffect UnlockSound { get; set; }

        /// <summary>
        /// The event being shown, or null when nothing is.
        /// </summary>
        protected AwardEvent? CurrentEvent { get; private set; }

        /// <summary>
        /// Whether the current event is a progress step rather than an unlock.
        /// </summary>
        protected bool IsProgressive
        {
            get { return CurrentEvent.Value.Progress.HasValue; }
        }

        /// <summary>
        /// Called when a new current event starts showing, before it is first drawn.
        /// </summary>
        protected abstract void OnShowing();

        /// <summary>
        /// Draws the current event in the given phase; progress runs from 0 to 1 within the phase
        /// (1 while Showing).
        /// </summary>
        protected abstract void Draw(GameTime gameTime, TransitionState state, float progress);

        public override void Update(GameTime gameTime)
        {
            if (!CurrentEvent.HasValue && pending.Count > 0)
            {
                CurrentEvent = pending.Dequeue();
                OnShowing();
                (IsProgressive ? ProgressSound : UnlockSound).Play();
                state = TransitionState.FadeIn;
                transition = TransitionManager.SetTransition(FADE_IN_MS, fadedIn);
            }

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            if (CurrentEvent.HasValue)
                Draw(gameTime, state, state == TransitionState.Showing ? 1f : TransitionManager[transition]);

            base.Draw(gameTime);
        }

        private void AwardManager_Unlocked(Award award)
        {
            AwardEvent e = new AwardEvent();
            e.AwardID = award.ID;
            pending.Enqueue(e);
        }

        private void AwardManager_ProgressIncrement(Award award, int progress)
        {
            AwardEvent e = new AwardEvent();
            e.AwardID = award.ID;
            e.Progress = progress;
            pending.Enqueue(e);
        }
    }
}
