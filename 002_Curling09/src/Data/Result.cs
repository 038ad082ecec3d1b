/*
 * Holds a score per team; a team that is not present counts as zero. Sum folds a partial result
 * into this one, and IsWinning compares one team with the best of the others.
 */
using System.Collections.Generic;
namespace Curling09.Data
{
    /// <summary>
    /// Represents a result for a set of teams
    /// </summary>
    public sealed class Result : Dictionary<Team, int>
    {
        /// <summary>
        /// Gets or sets whether the result was a steal
        /// </summary>
        public bool IsSteal { get; set; }

        public int GetScore(Team team)
        {
            if (!ContainsKey(team))
                return 0;
            return this[team];
        }

        public void Sum(Result partial)
        {
            foreach (Team team in partial.Keys)
            {
                // Adds to an existing score or inserts a team first seen in the partial result.
                this[team] = GetScore(team) + partial[team];
            }
        }

        /// <summary>
        /// Returns true if strictly ahead of the highest other score, false if behind, null on a
        /// tie; with A:3, B:5, C:2, IsWinning(A) gives 3 − 5 = −2, so false. If no other team is
        /// present, the opposing score stays 0.
        /// </summary>
        public bool? IsWinning(Team targetTeam)
        {
            int targetTeamScore = GetScore(targetTeam);
            int opposingTeamScore = 0;
            foreach (Team team in this.Keys)
            {
                if (team != targetTeam)
                {
                    var score = GetScore(team);
                    if (score > opposingTeamScore)
                    {
                        opposingTeamScore = score;
                    }
                }
            }

            var difference = targetTeamScore - opposingTeamScore;
            bool? retVal = null;
            if (difference > 0)
                retVal = true;
            else if (difference < 0)
                retVal = false;

            return retVal;
        }
    }
}
