using System;

namespace dadooGames.Awards
{
    /// <summary>
    /// One player's state of one award, saved with the player's awards.
    /// </summary>
    public class AwardProgress
    {
        public int AwardID { get; set; }

        /// <summary>
        /// The progress made towards the award's goal.
        /// </summary>
        public int Progress { get; set; }

        /// <summary>
        /// When the award was unlocked; null while it is locked.
        /// </summary>
        public DateTime? Unlocked { get; set; }
    }
}
