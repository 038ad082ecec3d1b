/*
 * Builds one static decision tree of AI steps for choosing a curling shot, and copies its root
 * steps into each new decision object. The static constructor wires AnyStep nodes, each guarded by
 * a condition delegate. The tree splits first on whether the agent has the hammer, then on score
 * or play style, then on which side is counting stones, with concrete shot steps as the leaves.
 * Every condition reads AIUtilities.CurrentDecision, so that shared static must refer to the
 * decision being evaluated before any condition runs.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Curling09.AI
{
	public class TestCurlingDecision : CurlingDecision
	{
		#region Root Steps
		/// <summary>
		/// Filled once by the static constructor. The same step objects go to every instance, so
		/// any state a step carries is shared by all TestCurlingDecision objects.
		/// </summary>
		private static List<dadooGames.AI.StepBase> RootSteps = new List<dadooGames.AI.StepBase>();
		#endregion

		#region Conditions
		/// <summary>
		/// Static field initializers run before the static constructor body, so every condition
		/// delegate below is assigned before the tree that uses it is built.
		/// </summary>
		static dadooGames.AI.ValidationCondition HasHammerCondition = () =>
		{
			return AIUtilities.CurrentDecision.HasHammer;
		};

		static dadooGames.AI.ValidationCondition WinningOrOffensiveCondition = () =>
		{
			// True when winning, or when the score is level and the agent plays offensively; a
			// differential of 0 with a defensive style gives false.
			return AIUtilities.CurrentDecision.IsWinning || (AIUtilities.CurrentDecision.ScoreDifferential == 0 && AIUtilities.CurrentDecision.Agent.PlayStyle == PlayStyle.Offensive);
		};

		static dadooGames.AI.ValidationCondition NoStonesCountingCondition = () =>
		{
			// A Counting of zero is the case the "no stones" branches handle, because both
			// counting conditions below need Counting above zero.
			return AIUtilities.CurrentDecision.Counting == 0;
		};

		static dadooGames.AI.ValidationCondition FinalEndCondition = () =>
		{
			return AIUtilities.CurrentDecision.FinalEnd;
		};

		static dadooGames.AI.ValidationCondition OffensiveCondition = () =>
		{
			return AIUtilities.CurrentDecision.Agent.PlayStyle == PlayStyle.Offensive;
		};

		static dadooGames.AI.ValidationCondition WeAreCountingCondition = () =>
		{
			// IsCounting tells which side owns the counting stones. With Counting 2, IsCounting
			// true selects this condition and false selects OpponentCountingCondition.
			return AIUtilities.CurrentDecision.IsCounting && AIUtilities.CurrentDecision.Counting > 0;
		};

		static dadooGames.AI.ValidationCondition LastRockCondition = () =>
		{
			return AIUtilities.CurrentDecision.LastRock;
		};
		
		static dadooGames.AI.ValidationCondition OpponentCountingCondition = () =>
		{
			return !AIUtilities.CurrentDecision.IsCounting && AIUtilities.CurrentDecision.Counting > 0;
		};

		static dadooGames.AI.ValidationCondition CountingBelowDifferentialCondition = () =>
		{
			// Counting 1 with a differential of 2 gives true; Counting 2 gives false.
			return AIUtilities.CurrentDecision.Counting < AIUtilities.CurrentDecision.ScoreDifferential;
		};
		
		static dadooGames.AI.ValidationCondition DifferentialIsOneCondition = () =>
		{
			return AIUtilities.CurrentDecision.ScoreDifferential == 1;
		};

		static dadooGames.AI.ValidationCondition AlwaysCondition = () =>
		{
			// Lets the AnyHammerRule and Default nodes validate whenever their parent does.
			return true;
		};

		static dadooGames.AI.ValidationCondition FinalEndFewShotsCondition = () =>
		{
			// True in the final end when the team's remaining shots do not exceed differential
			// plus one. With a differential of 2, three shots remaining gives true and four gives
			// false.
			return AIUtilities.CurrentDecision.FinalEnd && !(AIUtilities.CurrentDecision.Manager.GetShotsRemaining(AIUtilities.CurrentDecision.Agent.Team) > AIUtilities.CurrentDecision.ScoreDifferential + 1);
		};

		static dadooGames.AI.ValidationCondition LastRockNotFinalEndCondition = () =>
		{
			return AIUtilities.CurrentDecision.LastRock && !AIUtilities.CurrentDecision.FinalEnd;
		};

		static dadooGames.AI.ValidationCondition CountingAtLeastDifferentialCondition = () =>
		{
			return AIUtilities.CurrentDecision.Counting >= AIUtilities.CurrentDecision.ScoreDifferential;
		};

		static dadooGames.AI.ValidationCondition WinningCondition = () =>
		{
			return AIUtilities.CurrentDecision.IsWinning;
		};

		static dadooGames.AI.ValidationCondition OneShotRemainingCondition = () =>
		{
			return AIUtilities.CurrentDecision.Manager.GetShotsRemaining(AIUtilities.CurrentDecision.Agent.Team) == 1;
		};

		static dadooGames.AI.ValidationCondition CountingIsOneCondition = () =>
		{
			return AIUtilities.CurrentDecision.Counting == 1;
		};

		static dadooGames.AI.ValidationCondition NoHammerCondition = () =>
		{
			return !AIUtilities.CurrentDecision.HasHammer;
		};

		static dadooGames.AI.ValidationCondition DefaultCountingBelowDifferentialCondition = () =>
		{
			return AIUtilities.CurrentDecision.Counting < AIUtilities.CurrentDecision.ScoreDifferential;
		};

		static dadooGames.AI.ValidationCondition HammerFinalEndFewShotsCondition = () =>
		{
			// Same test as FinalEndFewShotsCondition, used inside the hammer catch-all's counting
			// branch.
			return AIUtilities.CurrentDecision.FinalEnd && !(AIUtilities.CurrentDecision.Manager.GetShotsRemaining(AIUtilities.CurrentDecision.Agent.Team) > AIUtilities.CurrentDecision.ScoreDifferential + 1);
		};

		static dadooGames.AI.ValidationCondition DefaultOffensiveCondition = () =>
		{
			return AIUtilities.CurrentDecision.Agent.PlayStyle == PlayStyle.Offensive;
		};

		static dadooGames.AI.ValidationCondition WinningFinalEndCondition = () =>
		{
			return AIUtilities.CurrentDecision.FinalEnd;
		};
		#endregion

		/// <summary>
		/// Each instance receives the root steps in the order the static constructor added them:
		/// the hammer branch, the no-hammer branch, then the two draw-to-button steps.
		/// </summary>
		public TestCurlingDecision()
		{
			foreach (var step in RootSteps)
			{
				Steps.Add(step);
			}
		}

		/// <summary>
		/// Builds the tree bottom-up with ConditionalAny and attaches each subtree to its parent's
		/// Steps. The order in which children are added is the order in which AnyStep holds them.
		/// </summary>
		static TestCurlingDecision()
		{
			#region If We Have Hammer
			// Top-level split: NoHammerCondition is the negation of this node's condition, so for
			// one decision state exactly one of the two validates.
			var HaveHammer = new dadooGames.AI.AnyStep() { ValidationCondition = HasHammerCondition };
			RootSteps.Add(HaveHammer);
			#region If We Are Winning Or Even && Play Style Is Offensive
			var WinningOrOffensive = new dadooGames.AI.AnyStep() { ValidationCondition = WinningOrOffensiveCondition };
			HaveHammer.Steps.Add(WinningOrOffensive);
			#region If No Stones On Ice
			// A nested ConditionalAny only adds a guarded node among its siblings. Here
			// ThroughHouse sits under FinalEndCondition and DrawToButton under OffensiveCondition,
			// while the other shots are unguarded children of this node.
			var NoStonesOnIce = ConditionalAny(NoStonesCountingCondition,
				new PeelGuardStone(),
				ConditionalAny(FinalEndCondition,
					new ThroughHouse()),
				new DrawBehindGuardStone(),
				ConditionalAny(OffensiveCondition,
					new DrawToButton()),
				new GuardCenter.Tight(),
				new GuardCenter.Medium());
			WinningOrOffensive.Steps.Add(NoStonesOnIce);
			#endregion
			#region If We Are Counting
			var CountingHammer = ConditionalAny(WeAreCountingCondition,
				ConditionalAny(LastRockCondition,
					new DrawInsideHouseStone(),
					new RaiseGuardStone(),
					new HitAndStickHouseStone() { ClosestOnly = true},
					new DrawToButton()),
				new HitAndStickHouseStone(),
				new GuardCountingStoneNormal() { ClosestOnly = true},
				new DrawBehindGuardStoneToTeeLine(),
				new GuardCorner.Tight() { Left = true },
				new GuardCorner.Tight() { Left = false }
				);
			WinningOrOffensive.Steps.Add(CountingHammer);
			#endregion
			#region If Opponent Is Counting
			// The first group applies when our counting is below the differential, for example
			// Counting 1 against a differential of 2. The unguarded shots after the guarded nodes
			// follow as further children.
			var OpponentsCounting = ConditionalAny(OpponentCountingCondition,
				ConditionalAny(CountingBelowDifferentialCondition,
					new PeelGuardStone(),
					new HitAndStickHouseStone(),
					new TakeoutHouseStone(),
					new FreezeToHouseStone(),
					new DrawInsideHouseStone()
					),
				ConditionalAny(DifferentialIsOneCondition,
					new HitAndStickHouseStone()),
				ConditionalAny(LastRockCondition,
					new DrawToButton()),
				new TakeoutHouseStone(),
				new RaiseGuardStone(),
				new PeelGuardStone(),
				new DrawInsideHouseStone()
				);
			WinningOrOffensive.Steps.Add(OpponentsCounting);
			#endregion
			#endregion
			#region Any Hammer Rule
			// AlwaysCondition makes this a catch-all sibling, placed after WinningOrOffensive
			// under the hammer node.
			var AnyHammerRule = new dadooGames.AI.AnyStep() { ValidationCondition = AlwaysCondition };
			HaveHammer.Steps.Add(AnyHammerRule);
			#region If No Stones On Ice
			var NoStonesOnIce2 = ConditionalAny(NoStonesCountingCondition,
				ConditionalAny(FinalEndFewShotsCondition,
					new DrawToButton()),
				ConditionalAny(LastRockNotFinalEndCondition,
					new ThroughHouse()),
				new DrawBehindGuardStone(),
				new GuardCorner.Tight(),
				new GuardCorner.Medium()
				);
			AnyHammerRule.Steps.Add(NoStonesOnIce2);
			#endregion
			#region If We Are Counting
			var CountingHammer2 = ConditionalAny(WeAreCountingCondition,
				ConditionalAny(CountingAtLeastDifferentialCondition,
					new GuardCountingStoneNormal() { ClosestOnly = true},
					new GuardCountingStoneTight() { ClosestOnly = true },
					new HitAndStickHouseStone(),
					new TakeoutHouseStone(),
					new DrawInsideHouseStone()),
				ConditionalAny(HammerFinalEndFewShotsCondition,
					new DrawBehindGuardStone(),
					new DrawInsideHouseStone() { ClosestOnly = true }),
				new HitAndStickHouseStone(),
				new TakeoutHouseStone(),
				new DrawBehindGuardStoneToTeeLine(),
				new DrawInsideHouseStone()
				);
			AnyHammerRule.Steps.Add(CountingHammer2);
			#endregion
			#region If Opponent Is Counting
			var OpponentsCounting2 = ConditionalAny(OpponentCountingCondition,
				new HitAndStickHouseStone(),
				new TakeoutHouseStone(),
				new FreezeToHouseStone() { ClosestOnly = true },
				new DrawBehindGuardStoneToTeeLine(),
				new BumpHouseStone() { ClosestOnly = true },
				new DrawInsideHouseStone() { ClosestOnly = true }
				);
			AnyHammerRule.Steps.Add(OpponentsCounting2);
			#endregion
			#endregion
			#endregion
			#region No Hammer
			// Mirrors the hammer branch: a Winning node, then a Default catch-all that uses
			// AlwaysCondition.
			var NoHammer = new dadooGames.AI.AnyStep() { ValidationCondition = NoHammerCondition };
			RootSteps.Add(NoHammer);
			#region Winning
			var Winning = new dadooGames.AI.AnyStep() { ValidationCondition = WinningCondition };
			NoHammer.Steps.Add(Winning);
			#region If No Stones On Ice
			// WinningFinalEndCondition guards PeelGuardStone and ThroughHouse. It also holds a
			// further node that validates only when exactly one shot remains.
			var NoStonesOnIce3 = ConditionalAny(NoStonesCountingCondition,
				ConditionalAny(WinningFinalEndCondition,
					ConditionalAny(OneShotRemainingCondition,
						new DrawBehindGuardStoneToTeeLine(),
						new DrawToButton()),
					new PeelGuardStone(),
					new ThroughHouse()),
				new PeelGuardStone(),
				new GuardCorner.Tight(),
				new GuardCorner.Medium()
				);
			Winning.Steps.Add(NoStonesOnIce3);
			#endregion
			#region If We Are Counting
			var CountingWinning = ConditionalAny(WeAreCountingCondition,
				new GuardCountingStoneNormal() { ClosestOnly = true },
				new GuardCountingStoneTight(),
				new TakeoutHouseStone(),
				new DrawInsideHouseStone() { ClosestOnly = true},
				new GuardCenter.Tight()
				);
			Winning.Steps.Add(CountingWinning);
			#endregion
			#region If Opponent Is Counting
			var OpponentsCounting3 = ConditionalAny(OpponentCountingCondition,
				new TakeoutHouseStone(),
				new FreezeToHouseStone() { ClosestOnly = true},
				ConditionalAny(CountingIsOneCondition,
					new PeelGuardStone()),
				new DrawInsideHouseStone() { ClosestOnly = true},
				new RaiseGuardStone(),
				new DrawInsideHouseStone()
				);
			Winning.Steps.Add(OpponentsCounting3);
			#endregion
			#endregion
			#region Default
			var Default = new dadooGames.AI.AnyStep() { ValidationCondition = AlwaysCondition };
			NoHammer.Steps.Add(Default);
			#region If No Stones On Ice
			var NoStonesOnIce4 = ConditionalAny(NoStonesCountingCondition,
				new DrawBehindGuardStoneToTeeLine(),
				new DrawBehindGuardStone(),
				ConditionalAny(DefaultOffensiveCondition,
					new RaiseGuardStone()),
				new GuardCenter.Tight(),
				new GuardCorner.Tight(),
				new GuardCenter.Medium()
				);
			Default.Steps.Add(NoStonesOnIce4);
			#endregion
			#region If We Are Counting
			var CountingDefault = ConditionalAny(WeAreCountingCondition,
				ConditionalAny(DefaultCountingBelowDifferentialCondition,
					new HitAndStickHouseStone() { ClosestOnly = true},
					new DrawBehindGuardStoneToTeeLine(),
					new GuardCountingStone12Foot(),
					new DrawInsideHouseStone()
					),
				new GuardCountingStoneNormal(),
				new GuardCountingStone12Foot(),
				new HitAndStickHouseStone(),
				new DrawBehindGuardStoneToTeeLine()
				);
			Default.Steps.Add(CountingDefault);
			#endregion
			#region If Opponent Is Counting
			var OpponentsCounting4 = ConditionalAny(OpponentCountingCondition,
				new HitAndStickHouseStone(),
				new PeelGuardStone(),
				new FreezeToHouseStone(),
				new DrawInsideHouseStone() { ClosestOnly = true},
				new TakeoutHouseStone()
				);
			Default.Steps.Add(OpponentsCounting4);
			#endregion
			#endregion
			#endregion
			// Root-level steps with no guard of their own, added after both hammer branches.
			RootSteps.Add(new DrawToButton());
			RootSteps.Add(new DrawToButtonAlways());
		}

		/// <summary>
		/// Creates an AnyStep guarded by condition and appends the steps in argument order. With no
		/// steps, the node is returned empty.
		/// </summary>
		private static dadooGames.AI.AnyStep ConditionalAny(dadooGames.AI.ValidationCondition condition, params dadooGames.AI.StepBase[] steps)
		{
			dadooGames.AI.AnyStep ifSteps = new dadooGames.AI.AnyStep() { ValidationCondition = condition };
			foreach (var step in steps)
			{
				ifSteps.Steps.Add(step);
			}
			return ifSteps;
		}
	}
}
