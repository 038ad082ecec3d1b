namespace Curling09
{
    /// <summary>
    /// Represents match settings that need to be configured before a match starts that do not belong in Match class.
    /// </summary>
    public class MatchSettings
    {
        /// <summary>
        /// Gets or sets the number of ends.
        /// </summary>
        /// <value>The number of ends.</value>
        public int? NumberOfEnds { get; set; }

        /// <summary>
        /// Gets or sets the number of shots per team.
        /// </summary>
        /// <value>The number of shots per team.</value>
        public int? NumberOfShotsPerTeam { get; set; }

        /// <summary>
        /// Gets or sets the shot timeout.
        /// </summary>
        /// <value>The shot timeout.</value>
        public int? ShotTimeout { get; set; }

        /// <summary>
        /// Gets or sets the free guard rule count.
        /// </summary>
        /// <value>The free guard rule count.</value>
        public int? FreeGuardRuleCount { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether extra ends are allowed.
        /// </summary>
        /// <value><c>true</c> if extra ends are allowed; otherwise, <c>false</c>.</value>
        public bool? AllowExtraEnds { get; set; }
    }
}
