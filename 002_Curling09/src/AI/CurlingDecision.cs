/*
 * Builds a snapshot of the match situation for the AI team whose turn it is, then runs the
 * inherited decision logic. While that logic runs, the snapshot is published through
 * AIUtilities.CurrentDecision so that static conditions and steps can read it. Act claims the
 * shared slot, fills the fields from Manager and Agent, calls base.Act, and clears the slot once
 * that returns. Only one decision can be in progress at a time. Manager and Agent must be set
 * before Act, and steps report the chosen shot through Result.
 */
using dadooGames.AI;
using Curling09.AI;

namespace Curling09.AI
{
	public class CurlingDecision : Decision
	{
		internal bool HasHammer;
		internal int ScoreDifferential;
		internal bool IsCounting;
		internal bool IsWinning;
		internal bool IsLosing;
		internal int Counting;
		internal bool LastRock;
		internal bool FinalEnd;
		internal bool FreeGuardRuleApplies;
		internal bool IsSkins;

		public TraditionalMatchManager Manager { get; set; }
		public Data.ShotInfo Result { get; set; }
		public CurlingAgentBase Agent { get; set; }

		public override bool Act()
		{
			// A second Act while the shared slot is occupied throws instead of overwriting the
			// other decision's snapshot.
			if (AIUtilities.CurrentDecision != null)
				throw new System.InvalidOperationException("Decision in progress");

			AIUtilities.CurrentDecision = this;
			// The state is filled before base.Act so that every condition evaluated during it sees
			// current values.
			PopulateState();
			var retVal = base.Act();
			AIUtilities.CurrentDecision = null;
			return retVal;
		}

		protected virtual void PopulateState()
		{
			IsSkins = Manager.MatchType == MatchType.Skins;
			HasHammer = Manager.HammerTeam == Agent.Team;
			var myScore = Manager.Score.GetScore(Agent.Team);
			int maxTeamScore = 0;
			int score;
			foreach(var team in Manager.Teams)
			{
				if (team != Agent.Team)
				{
					score = Manager.Score.GetScore(team);
					if (score > maxTeamScore)
						maxTeamScore = score;
				}
			}
			// The comparison is against the best other team, e.g. own 5 against opponents on 3 and
			// 7 gives -2, so IsLosing is set. With no other team, the maximum stays 0.
			ScoreDifferential = myScore - maxTeamScore;
			if (ScoreDifferential > 0)
			{
				IsWinning = true;
				IsLosing = false;
			}
			else if (ScoreDifferential < 0)
			{
				IsWinning = false;
				IsLosing = true;
			}
			else
			{
				IsWinning = false;
				IsLosing = false;
			}

			IsCounting = false;
			// Counting[0] is the in-house stone nearest the tee, so IsCounting means this team
			// holds shot. Counting is the length of that team's unbroken run, whichever team it
			// is.
			if (Manager.Counting.Count > 0)
				IsCounting = (Manager.Counting[0].Team == Agent.Team);
			Counting = Manager.Counting.Count;

			LastRock = Manager.ShotsRemaining == 1;
			FinalEnd = (Manager.NumberOfEnds - Manager.NumberOfEndsCompleted) == 1;
			if (Manager.FreeGuardRuleCount == 0)
				FreeGuardRuleApplies = false;
			else
			{
				// For example, 16 stones with 13 shots remaining gives 3 thrown, so a
				// FreeGuardRuleCount of 4 still applies.
				var stonesThrown = Manager.Physics.Length - Manager.ShotsRemaining;
				FreeGuardRuleApplies = stonesThrown < Manager.FreeGuardRuleCount;
			}
		}

		/// <summary>
		/// These conditions read the static CurrentDecision, so they are only meaningful while Act
		/// is running.
		/// </summary>
		public static ValidationCondition HasHammerCondition = new ValidationCondition(delegate()
		{
			return AIUtilities.CurrentDecision.HasHammer;
		});

		public static ValidationCondition IsCountingCondition = new ValidationCondition(delegate()
		{
			return AIUtilities.CurrentDecision.IsCounting;
		});
	}
}
