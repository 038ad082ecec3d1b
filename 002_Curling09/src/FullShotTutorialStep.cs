/*
 * Tutorial step that lets the player take one full shot and marks itself complete when that shot
 * finishes. Activate attaches handlers to the match manager's Shooting and ShotCompleted events
 * and then allows shooting; each handler detaches itself the first time it fires. Subclasses react
 * through OnShooting and OnShotCompleted, whose result sets Repeat. Reset clears both flags and
 * asks the manager to replay the last shot. MatchManager must be set before Activate or Reset is
 * called.
 */
using System;
using Microsoft.Xna.Framework;
using Curling09.Data;

namespace Curling09
{
    public class FullShotTutorialStep : ITutorialStep
    {
        /// <summary>
        /// The handlers are kept in fields so each delegate can remove itself from its event.
        /// </summary>
        private EventHandler shootingHandler;
        private CurlingEventHandler<Shot> completedHandler;

        public PlayerIndex? ControllingPlayer { get; set; }
        public bool IsComplete { get; protected set; }
        public bool Repeat { get; protected set; }
        public TutorialMatchManager MatchManager { get; set; }

        public virtual void Activate()
        {
            // create the hander for shooting
            shootingHandler = delegate(object sender, EventArgs e)
            {
                MatchManager.Shooting -= shootingHandler;
                OnShooting();

                // prevent future shooting (this should not prevent on complete)
                MatchManager.PreventShooting = true;
            };
            // attach handler
            MatchManager.Shooting += shootingHandler;

            // create the hander for complete
            completedHandler = delegate(EventArgs<Shot> e)
            {
                MatchManager.ShotCompleted -= completedHandler;
                IsComplete = true;
                // Completion is set before the override runs, and whatever the override returns
                // becomes Repeat.
                Repeat = OnShotCompleted(e);
            };
            // attach handler
            MatchManager.ShotCompleted += completedHandler;

            // allow shooting
            MatchManager.PreventShooting = false;
        }

        protected virtual void OnShooting()
        {
        }

        protected virtual bool OnShotCompleted(EventArgs<Shot> args)
        {
            return false;
        }

        public virtual void Update(GameTime gameTime)
        {
        }

        public virtual void Reset()
        {
            IsComplete = false;
            Repeat = false;
            MatchManager.RepeatLastShot();
        }
    }
}
