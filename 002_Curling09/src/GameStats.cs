/*
 * Serializable tallies of wins, losses and ties, split between local and ranked games, plus
 * minutes played and shots thrown; it holds no logic.
 */
using System;

namespace Curling09
{
	[Serializable]
	public class GameStats
	{
		public int LocalWins
		{
			get;
			set;
		}

		public int LocalLosses
		{
			get;
			set;
		}

		public int LocalTies
		{
			get;
			set;
		}

		public int RankedWins
		{
			get;
			set;
		}

		public int RankedLosses
		{
			get;
			set;
		}

		public int RankedTies
		{
			get;
			set;
		}

		public double MinutesPlayed
		{
			get;
			set;
		}

		public int ShotsThrown
		{
			get;
			set;
		}
	}
}
