using System.Collections.Generic;

namespace Curling09.Data
{
    /// <summary>
    /// Defines the contract for determining shooting order for a given scenario
    /// </summary>
    public interface IShotOrderProvider
    {
        /// <summary>
        /// Returns teams in shooting order for the given end, taken from matchTeams.
        /// </summary>
        List<Team> DetermineShootingOrder(End end, List<Team> matchTeams);
    }
}
