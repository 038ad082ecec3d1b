using System;
using System.Collections.Generic;

namespace dadooGames.Awards
{
    public delegate void AwardUnlockedEventHandler(Award award);

    public delegate void AwardProgressIncrementEventHandler(Award award, int progress);

    public delegate void AwardProgressUpdateHandler(Award award);

    /// <summary>
    /// Records unlocks and progress in a player's awards. Each change raises one event: Unlocked
    /// when the award is unlocked, ProgressIncrement when the progress reaches a new step of the
    /// award's Increment short of its goal, ProgressUpdate for any other progress. Nothing is
    /// recorded while the manager is not Enabled.
    /// </summary>
    public abstract class AwardManager
    {
        /// <summary>
        /// Every award of the game.
        /// </summary>
        public abstract List<Award> Awards { get; }

        public bool Enabled { get; set; }

        public event AwardUnlockedEventHandler Unlocked;

        public event AwardProgressIncrementEventHandler ProgressIncrement;

        public event AwardProgressUpdateHandler ProgressUpdate;

        public Award ByID(int id)
        {
            return Awards.Find(award => award.ID == id);
        }

        /// <summary>
        /// Unlocks the award for the player, unless it is unlocked already.
        /// </summary>
        public void Unlock(int id, PlayerAwards awards)
        {
            if (!Enabled)
                return;

            Award award = ByID(id);
            AwardProgress progress = awards.GetProgress(award);
            if (!progress.Unlocked.HasValue)
                Unlock(award, progress);
        }

        /// <summary>
        /// Adds to the player's progress on a locked award, up to its goal, and unlocks it when the
        /// goal is reached.
        /// </summary>
        public void Progress(int id, PlayerAwards awards, int amount)
        {
            if (!Enabled)
                return;

            Award award = ByID(id);
            AwardProgress progress = awards.GetProgress(award);
            if (progress.Unlocked.HasValue)
                return;

            int previous = progress.Progress;
            progress.Progress = Math.Min(previous + amount, award.Goal);
            if (progress.Progress >= award.Goal)
                Unlock(award, progress);
            else if (progress.Progress / award.Increment > previous / award.Increment)
            {
                if (ProgressIncrement != null)
                    ProgressIncrement(award, progress.Progress);
            }
            else if (ProgressUpdate != null)
                ProgressUpdate(award);
        }

        private void Unlock(Award award, AwardProgress progress)
        {
            progress.Unlocked = DateTime.Now;
            if (Unlocked != null)
                Unlocked(award);
        }
    }
}
