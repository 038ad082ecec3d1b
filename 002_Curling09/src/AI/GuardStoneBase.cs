/*
 * Aims a shot at one of the manager's guard stones, optionally restricted to the agent's own or
 * the opponent's guards and further filtered by ValidateStoneAsTarget. Validate walks Guards in
 * list order and records the first acceptable stone in stoneIndex. PerformAction resumes from that
 * index, hands each candidate's position to the Action lookup, and advances until a lookup
 * succeeds or the list runs out. Validate must run before PerformAction within the same decision,
 * because only Validate sets the starting index.
 */
using dadooGames.AI;

namespace Curling09.AI
{
	/// <summary>
	/// Base for steps that aim a shot at a guard stone.
	/// </summary>
	public abstract class GuardStoneBase : StepBase
	{
		/// <summary>
		/// This is the index into manager.Guards of the next candidate. Validate sets it and
		/// PerformAction advances it.
		/// </summary>
		protected int stoneIndex;
		protected abstract ShotLookupStep Action { get; }

		#region Settings

		/// <summary>
		/// If both flags are set, Validate only honours OwnGuardsOnly, because it is tested first.
		/// </summary>
		protected bool OwnGuardsOnly { get; set; }
		protected bool OpponentGuardsOnly { get; set; }

		#endregion

		#region Virtual members

		/// <summary>
		/// Override to cull guards from list of possible guard targets.
		/// </summary>
		protected virtual bool ValidateStoneAsTarget(StonePhysics stone)
		{
			return true;
		}

		#endregion

		#region StepBase methods

		public override bool Validate()
		{
			bool retVal = false;
			var decision = AIUtilities.CurrentDecision;
			var manager = decision.Manager;
			if (manager.Guards.Count > 0)
			{
				// Check for own stone
				if (OwnGuardsOnly)
				{
					var team = decision.Agent.Team;
					for (var i = 0; i < manager.Guards.Count; i++)
					{
						var stone = manager.Guards[i];
						if (ValidateStoneAsTarget(stone) && stone.Team == team)
						{
							// The target is set before Action.Validate so the lookup judges this
							// particular stone.
							Action.TargetPosition = stone.Position;
							if (Action.Validate())
							{
								stoneIndex = i;
								retVal = true;
								break;
							}
						}
					}
				}
				// Check for opponent stone
				else if(OpponentGuardsOnly)
				{
					var team = decision.Agent.Team;
					for (var i = 0; i < manager.Guards.Count; i++)
					{
						var stone = manager.Guards[i];
						if (ValidateStoneAsTarget(stone) && stone.Team != team)
						{
							Action.TargetPosition = stone.Position;
							if (Action.Validate())
							{
								stoneIndex = i;
								retVal = true;
								break;
							}
						}
					}
				}
				else
				{
					// With no team filter, the first stone passing ValidateStoneAsTarget is
					// accepted without asking Action.
					for (var i = 0; i < manager.Guards.Count; i++)
					{
						var stone = manager.Guards[i];
						if (ValidateStoneAsTarget(stone))
						{
							stoneIndex = i;
							retVal = true;
							break;
						}
					}
				}
			}
			return retVal;
		}

		public override bool PerformAction()
		{
			var decision = AIUtilities.CurrentDecision;
			var manager = decision.Manager;
			var agentTeam = decision.Agent.Team;
			// For example, stoneIndex 1 with three guards tries guards 1 and 2, and returns false
			// if both lookups fail.
			while (stoneIndex < manager.Guards.Count)
			{
				var stone = manager.Guards[stoneIndex];
				if (ValidateStoneAsTarget(stone))
				{
					if ((OwnGuardsOnly == false && OpponentGuardsOnly == false)
							|| (OwnGuardsOnly == true && stone.Team == agentTeam)
							|| (OpponentGuardsOnly == true && stone.Team != agentTeam))
					{
						Action.TargetPosition = stone.Position;
						if (Action.PerformAction())
							return true;
					}
				}
				stoneIndex++;
			}
			return false;
		}

		#endregion
	}
}
