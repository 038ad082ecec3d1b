namespace dadooGames.Awards
{
    /// <summary>
    /// An award a player can earn. A one-step award (Goal 1) is unlocked outright; a progressive
    /// one is unlocked once its progress reaches Goal, and each Increment of progress on the way is
    /// announced.
    /// </summary>
    public class Award
    {
        public Award()
        {
            Goal = 1;
            Increment = 1;
        }

        /// <summary>
        /// The award's id: also its frame in the award sprite sheets.
        /// </summary>
        public int ID { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// The total progress that unlocks the award (1 for a one-step award).
        /// </summary>
        public int Goal { get; set; }

        /// <summary>
        /// The progress step that is announced before the goal is reached.
        /// </summary>
        public int Increment { get; set; }
    }
}
