namespace dadooGames.Awards
{
    /// <summary>
    /// A player's progress on every award, keyed by award id, saved and loaded with XmlSerializer.
    /// </summary>
    public class PlayerAwards : SerializableDictionary<int, AwardProgress>
    {
        /// <summary>
        /// The player's progress on the award, created (locked, no progress) the first time it is
        /// asked for.
        /// </summary>
        public AwardProgress GetProgress(Award award)
        {
            AwardProgress progress;
            if (!TryGetValue(award.ID, out progress))
            {
                progress = new AwardProgress();
                progress.AwardID = award.ID;
                this[award.ID] = progress;
            }
            return progress;
        }
    }
}
