using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Curling09.Data;

namespace Curling09
{
	/// <summary>
	/// Scores stones after every throw, raises shot and end events, grants awards and enforces the
	/// free-guard rule for a traditional match.
	/// </summary>
	public class TraditionalMatchManager : MatchManagerBase
	{
		/// <summary>
		/// Button and house radii are half of their diameters in metres, converted to world units.
		/// </summary>
		private static float BUTTON_RADIUS = Conversions.MetersToUnits(Sheet.SheetDimensions.OneFoot) / 2;
		private static float HOUSE_RADIUS = Conversions.MetersToUnits(Sheet.SheetDimensions.TwelveFoot) / 2;

		private ShotTarget target;

		/// <summary>
		/// Type of match.
		/// </summary>
		public override MatchType MatchType { get { return MatchType.Traditional; } }

		/// <summary>
		/// The number of guards at the beginning of an end that do not count and must remain in play
		/// until all players are finished shooting.
		/// </summary>
		public int FreeGuardRuleCount { get; set; }

		/// <summary>
		/// Whether ties are resolved in an extra end or split the point.
		/// </summary>
		public bool AllowExtraEnds { get; set; }

		/// <summary>
		/// The position of the center of the house.
		/// </summary>
		public Vector2 Button { get { return target.Position; } }

		public List<StonePhysics> Guards { get; private set; }
		public List<StonePhysics> InHouse { get; private set; }
		public List<StonePhysics> InPlay { get; private set; }
		public List<StonePhysics> Counting { get; private set; }

		public TraditionalMatchManager(Game game) : base(game)
		{
			Guards = new List<StonePhysics>();
			InHouse = new List<StonePhysics>();
			InPlay = new List<StonePhysics>();
			Counting = new List<StonePhysics>();
		}

		#region MatchManagerBase overrides

		/// <summary>
		/// At the beginning of a match, identify the target.
		/// </summary>
		protected override void OnMatchStarted()
		{
			// Compute reference points
			var yPosition = Sheet.Dimensions.Length - Sheet.Dimensions.FootLineToBackLine - Sheet.Dimensions.BackLineToTeeLine;
			// The tee sits BackLineToTeeLine in front of the back line, measured from the far end
			// of the sheet.
			target = new ShotTarget();
			target.Position = new Vector2(0, Conversions.MetersToUnits(yPosition));
			target.Extent = Conversions.MetersToUnits(1.8288f); // six feet
		}

		/// <summary>
		/// Order matters: positions are recomputed and stones removed in the first loop, and the
		/// Guards, InHouse, InPlay and Counting lists are then rebuilt from that result for the AI
		/// and end scoring.
		/// </summary>
		protected override void OnShotCompleting(EventArgs<Shot> e)
		{
			var changeScoring = false;
			var moveToGuard = false;
			var pinchHit = false;
			var takeouts = 0;
			var traitorCount = 0;
			var raises = 0;
			var raiseTakeouts = 0;

			// Remove the shooter's stone if the shot was skipped.
			if (currentShot.WasSkipped)
			{
				// A skipped shot takes only the shooter's stone out of play and raises no events.
				RemoveStoneFromPlay(currentStone);
				return;
			}

			PlayerInfo playerInfo = currentShot.Player.Tag as PlayerInfo;
			Team currentTeam = currentStone.Stone.Team;
			StonePhysics origin;
			StonePhysicsHistory info, originInfo;
			foreach (var stone in Physics)
			{
				// Ignore inactive (unregistered) stones
				if (!stone.Active)
					continue;
				// Calculate the new position of the stone.
				var sameTeam = stone.Stone.Team == currentStone.Stone.Team;
				// PositionInfo must be refreshed before any comparison with the previous snapshot
				// in info.
				stone.PositionInfo = CalculatePosition(stone);

				info = GetPreviousPhysics(stone);

				// Draw to button... only the shooters stone counts.
				if (stone.Current && !stone.HasCollided)
				{
					// Draw to the button counts only when the thrown stone touched nothing and
					// ends inside the button radius.
					if ((stone.PositionInfo.Value & SheetPosition.InHouse) != 0 && stone.PositionInfo.Distance < BUTTON_RADIUS)
						changeScoring = true;
				}

				// Guards
				if (stone.Current && !stone.HasCollided)
				{
					if ((stone.PositionInfo.Value & SheetPosition.Guard) != 0)
					{
						// It's a center guard if the center of the stone is captured.
						if (Math.Abs(stone.Position.X) <= StonePhysics.RADIUS)
							moveToGuard = true;
						// It's a biter if it lies just outside the house
						if (stone.PositionInfo.Distance < (HOUSE_RADIUS + StonePhysics.DIAMETER))
							pinchHit = true;
					}
				}

				// See if the position has changed
				if (stone.Current || stone.Position != info.Position)
				{
					// Some features (such as takeouts, raises, and traitors) apply whether or not
					// the shooter reached his goal.  Other features (such as center guard, biters, etc.)
					// only apply if the shooter succeeded.
					if (sameTeam == false)
					{
						// Check the free guard rule.
						if ((info.PositionInfo.Value & SheetPosition.Guard) != 0 && (stone.PositionInfo.Value & SheetPosition.InPlay) == 0)
						{
							// ShotsCompleted is compared with <=, so a FreeGuardRuleCount of 0
							// never triggers, and a count of 4 protects guards up to and including
							// the fourth completed shot.
							if (match.CurrentEnd.ShotsCompleted <= FreeGuardRuleCount)
							{
								// Restore the stones to their initial positions as if the shot was skipped.
								RestoreStonesRemovingCurrent();
								// Trigger event and exit loop
								OnMatchEvent(MatchEventType.FreeGuardViolation, playerInfo);
								// The stones have been restored, so the remaining stones are not
								// processed any further, and nothing tallied so far is raised below.
								changeScoring = moveToGuard = pinchHit = false;
								takeouts = traitorCount = raises = raiseTakeouts = 0;
								break;
							}
						}

						// Takeouts
						if ((info.PositionInfo.Value & SheetPosition.InHouse) != 0 && (stone.PositionInfo.Value & SheetPosition.InHouse) == 0)
						{
							takeouts++;
							// Raise-takeouts
							origin = stone.InitialCollision;
							// A raise-takeout needs a chain: the removed stone was hit by a stone
							// that was a guard, and that guard was hit by the thrown stone.
							if (origin != null)
							{
								originInfo = GetPreviousPhysics(origin);
								if ((originInfo.PositionInfo.Value & SheetPosition.Guard) != 0)
								{
									origin = origin.InitialCollision;
									if (origin != null && origin.Current)
										raiseTakeouts++;
								}
							}
						}
					}
					else
					{
						// Raises
						if ((info.PositionInfo.Value & SheetPosition.Guard) != 0 && (stone.PositionInfo.Value & SheetPosition.InHouse) != 0)
							raises++;

						// Traitors
						if ((info.PositionInfo.Value & SheetPosition.InHouse) != 0 && (stone.PositionInfo.Value & SheetPosition.InHouse) == 0)
							traitorCount++;
					}
				}

				// A stone that is out of play or off the sheet leaves play here, and the thrown
				// stone also reports why it was lost.
				if ((stone.PositionInfo.Value & SheetPosition.InPlay) == 0 || (stone.PositionInfo.Value & SheetPosition.OnSheet) == 0)
				{
					if (stone.Current)
					{
						if (stone.Position.Y < PlayArea.Y)
						{
							// The rock was hogged
							OnMatchEvent(MatchEventType.ShooterHogged, playerInfo);
						}
						else if (stone.HasCollided == false)
						{
							// It's a miss (strike the back board or go far wall)
							if (stone.Position.Y > PlayArea.Y + PlayArea.Height)
								OnMatchEvent(MatchEventType.ShooterThrough, playerInfo);
							else
								OnMatchEvent(MatchEventType.ShooterOffSide, playerInfo);
						}
					}
					RemoveStoneFromPlay(stone);
				}
			}

			// Check for match events.
			{
				Vector2 stonePosition;
				float coverage;

				// Take the position of the stone, determine the shot table coordinates
				// and check the value in the cover map.  This determines whether a takeout
				// is a controlled/draw take out or not.  A controlled takeout lays the shooter's
				// stone in a good place relative to the other stones in play.
				if (currentStone.Active && !currentStone.HasCollided && ((currentStone.PositionInfo.Value & SheetPosition.InHouse) != 0))
				{
					// Coverage above 0.65 on the controlled-takeout map marks an uncollided draw
					// into the house as a draw to cover.
					ConvertToShotTablePosition(currentStone.Position, out stonePosition);
					coverage = CoverMap.GetCoverage(stonePosition, AI.ShotType.ControlledTakeout);
					if (coverage > 0.65f)
						OnMatchEvent(MatchEventType.DrawToCover, playerInfo);
				}
				if (moveToGuard)
					OnMatchEvent(MatchEventType.CenterGuard, playerInfo);
				if (pinchHit)
					OnMatchEvent(MatchEventType.Biter, playerInfo);
				if (changeScoring)
				{
					OnMatchEvent(MatchEventType.DrawToButton, playerInfo);
					if (currentTeam.IsPrimaryPlayer())
						ScreenManager.Current.AwardManager.Unlock(CurlingAwardManager.DRAW_BUTTON, ScreenManager.Current.PrimaryPlayer.Awards);
				}
				// Traitor events are raised only for local players.
				if (playerInfo.Type == PlayerType.Local && traitorCount > 0)
				{
					for (var i = 0; i < traitorCount; i++)
						OnMatchEvent(MatchEventType.Traitor, playerInfo);
				}
				if (takeouts > 0)
				{
					OnMatchEvent(MatchEventType.Takeout1, playerInfo);
					if (takeouts > 1)
						OnMatchEvent(MatchEventType.Takeout2, playerInfo);
					if (takeouts > 2)
						OnMatchEvent(MatchEventType.Takeout3, playerInfo);
					if (takeouts > 3)
						OnMatchEvent(MatchEventType.Takeout4, playerInfo);
					if (currentTeam.IsPrimaryPlayer())
						ScreenManager.Current.AwardManager.Progress(CurlingAwardManager.TAKEOUT_100, ScreenManager.Current.PrimaryPlayer.Awards, takeouts);
					if (raiseTakeouts > 0)
					{
						OnMatchEvent(MatchEventType.RaiseTakeout1, playerInfo);
						if (raiseTakeouts > 1)
							OnMatchEvent(MatchEventType.RaiseTakeout2, playerInfo);
						if (currentTeam.IsPrimaryPlayer())
							ScreenManager.Current.AwardManager.Progress(CurlingAwardManager.RAISE_TAKEOUT, ScreenManager.Current.PrimaryPlayer.Awards, raiseTakeouts);
					}
				}
				if (raises > 0)
				{
					OnMatchEvent(MatchEventType.Raise1, playerInfo);
					if (raises > 1)
						OnMatchEvent(MatchEventType.Raise2, playerInfo);
				}

				Guards.Clear();
				foreach (var stone in Physics)
				{
					if (stone.Active && ((stone.PositionInfo.Value & SheetPosition.Guard) != 0))
						Guards.Add(stone);
				}
				// Guards are ordered closest to the center line first, and the AI guard steps walk
				// them in this order.
				if (Guards.Count > 0)
					Guards.Sort(IncreasingDistanceFromCenterLine);

				InPlay.Clear();
				InHouse.Clear();
				foreach (var stone in Physics)
				{
					// Ignore inactive stones
					if (!stone.Active) continue;
					if ((stone.PositionInfo.Value & SheetPosition.InHouse) != 0)
					{
						InHouse.Add(stone);
						InPlay.Add(stone);
					}
					else if ((stone.PositionInfo.Value & SheetPosition.InPlay) != 0)
						InPlay.Add(stone);
				}
				// InHouse is ordered nearest the tee first, so Counting is the unbroken run of one
				// team's stones from the shot rock outward.
				if (InHouse.Count > 0)
					InHouse.Sort(IncreasingDistanceFromTee);

				Counting.Clear();
				if (InHouse.Count > 0)
				{
					Counting.Add(InHouse[0]);
					Team team = InHouse[0].Team;
					for (var i = 1; i < InHouse.Count; i++)
					{
						if (InHouse[i].Team != team) 
							break;
						Counting.Add(InHouse[i]);
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// At the conclusion of an end, determine scoring and steals.  Once completed, there are no calls to OnShotCompleting
		/// as the end is being reset, so this is where we end up for end-oriented match events.
		/// </summary>
		/// <param name="e"></param>
		/// <param name="toLeadNextEnd"></param>
		protected override void OnEndCompleting(EventArgs<End> e, out Team toLeadNextEnd)
		{
			// No stones in the house means a blank end: the score stays zero and toLeadNextEnd
			// stays null.
			toLeadNextEnd = null;

			Team team = null;
			int score = 0;
			if (InHouse.Count > 0)
			{
				team = InHouse[0].Team;
				score = 1;
			}
			// Example: if the house order is A, A, B, A, team A scores 2.
			for (var i = 1; i < InHouse.Count; i++)
			{
				if (team != InHouse[i].Team)
					break;
				score++;
			}

			if (team != null)
			{
				// Set score for the end and return the team in control at the next end.
				toLeadNextEnd = team;
				e.Target.Score[team] = score;

				PlayerInfo player = team.GetSkipInfo();
				if (score >= 4 && player != null)
					OnMatchEvent(MatchEventType.FourOrMore, player);
				// Any team scoring without the hammer counts as a steal.
				if (team.ID != e.Target.HammerTeam.ID)
				{
					// Steal
					e.Target.Score.IsSteal = true;
					if (player != null)
						OnMatchEvent(MatchEventType.StealEnd, player);
					if (team.IsPrimaryPlayer())
						ScreenManager.Current.AwardManager.Unlock(CurlingAwardManager.STEAL_END, ScreenManager.Current.PrimaryPlayer.Awards);
				}
			}
			else
			{
				// Score for the end remains zero.
				PlayerInfo player = e.Target.HammerTeam.GetSkipInfo();
				if (player != null)
					OnMatchEvent(MatchEventType.BlankEnd, player);
				if (e.Target.HammerTeam.IsPrimaryPlayer())
					ScreenManager.Current.AwardManager.Unlock(CurlingAwardManager.BLANK_END, ScreenManager.Current.PrimaryPlayer.Awards);
			}

			// The lists are cleared so nothing carries over into the next end.
			Guards.Clear();
			InPlay.Clear();
			InHouse.Clear();
			Counting.Clear();
		}

		/// <summary>
		/// When the end is completed and the match isn't completing, add another end.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnEndCompleted(EventArgs<End> e)
		{
			// An extra end is added only after the last scheduled end, and only while the match is
			// tied.
			if (e.Target.Number == Ends.Count && AllowExtraEnds && IsMatchTied)
				AddExtraEnd();
		}

		/// <summary>
		/// Determines whether the match is at a tie.
		/// </summary>
		protected virtual bool IsMatchTied
		{
			get
			{
				// The match is tied when two or more teams share the top score. A single team is
				// therefore never tied, and all teams on zero count as tied.
				Result score = Score;
				int maxScore = 0;
				foreach (var val in score.Values)
				{
					if (val > maxScore)
						maxScore = val;
				}
				int teams = 0;
				foreach (var val in score.Values)
				{
					if (val == maxScore)
						teams++;
				}
				return teams > 1;
			}
		}

		protected override void OnMatchCompleted(EventArgs<Result> e)
		{
		}

		/// <summary>
		/// Every stone is stopped, the others return to their previous snapshot (back in play if
		/// they were in play then), and the thrown stone leaves play.
		/// </summary>
		protected void RestoreStonesRemovingCurrent()
		{
			StonePhysicsHistory info;
			foreach(var stone in Physics)
			{
				stone.Stop();
				if (!stone.Current)
				{
					info = GetPreviousPhysics(stone);
					stone.Position = info.Position;
					stone.PositionInfo = info.PositionInfo;
					stone.Rotation = info.Rotation;
					stone.Active = (info.PositionInfo.Value & SheetPosition.InPlay) != 0;
				}
				else
					RemoveStoneFromPlay(stone);
			}
		}

		#region Private Methods

		protected void RemoveStoneFromPlay(StonePhysics stoneData)
		{
			// Off to limbo
			stoneData.Position = new Vector2(-500, stoneData.Stone.Sequence * 10 + 300);
			stoneData.PositionInfo = SheetPositionInfo.None;
			stoneData.Active = false;
		}

		#endregion

		#region Settings

		protected override void FillSettings(Dictionary<MatchSetting, int> settings)
		{
			base.FillSettings(settings);

			settings[MatchSetting.FreeGuardRuleCount] = FreeGuardRuleCount;
			settings[MatchSetting.AllowExtraEnds] = AllowExtraEnds ? 1 : 0;
		}

		public override bool UpdateSetting(MatchSetting setting, int value)
		{
			var handled = base.UpdateSetting(setting, value);
			if (!handled)
			{
				switch (setting)
				{
					case MatchSetting.FreeGuardRuleCount:
						// Handled is true only when the value actually changes, so an unchanged
						// setting reports false.
						if (value != FreeGuardRuleCount)
						{
							FreeGuardRuleCount = value;
							handled = true;
						}
						break;
					case MatchSetting.AllowExtraEnds:
						if (value != (AllowExtraEnds ? 1 : 0))
						{
							// Any value other than 1 turns extra ends off.
							AllowExtraEnds = value == 1;
							handled = true;
						}
						break;
				}
			}
			return handled;
		}

		#endregion

		#region Generic comparer

		/// <summary>
		/// Generic comparer for ordering physics objects by distance from the tee, in increasing distance.
		/// </summary>
		private int IncreasingDistanceFromTee(StonePhysics x, StonePhysics y)
		{
			return x.PositionInfo.Distance.CompareTo(y.PositionInfo.Distance);
		}
		
		/// <summary>
		/// Generic comparer for ordering physics objects by distance from the center line, in increasing distance.
		/// </summary>
		private int IncreasingDistanceFromCenterLine(StonePhysics x, StonePhysics y)
		{
			var x1 = Math.Abs(x.Position.X);
			var x2 = Math.Abs(y.Position.X);
			return x1.CompareTo(x2);
		}

		#endregion
	}
}
