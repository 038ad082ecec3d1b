/*
 * Supplies the game's award catalogue to the AwardManager base. A static constructor builds one
 * list of eight Award objects, each with an ID, a localized name and a description, and the Awards
 * override hands out that same list. Four of the awards also carry a Goal and an Increment, while
 * the rest leave those at Award's defaults.
 */
using dadooGames.Awards;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace Curling09
{
	public class CurlingAwardManager : AwardManager
	{
		#region AwardID Constants

        /// <summary>
        /// These IDs run 0 through 6 and then jump to 11, so they are keys, not positions in the
        /// list; ALL_MEDALS sits at list index 7.
        /// </summary>
        internal const int DRAW_BUTTON = 0;
        internal const int BLANK_END = 1;
        internal const int STEAL_END = 2;
        internal const int TAKEOUT_100 = 3;
        internal const int RAISE_TAKEOUT = 4;
        internal const int PRACTICE_50 = 5;
        internal const int IN_TARGET_10 = 6;
        internal const int ALL_MEDALS = 11;

		#endregion

		/// <summary>
		/// Built once per process by the static constructor and shared by every manager instance,
		/// so any change made to the list through Awards is seen by all of them.
		/// </summary>
		private static readonly List<Award> GameAwards;

		public override List<Award> Awards
		{
			get { return GameAwards; }
		}

		static CurlingAwardManager()
		{
			GameAwards = new List<Award>();

			// DrawButton 
			Award a = new Award();
			a.ID = DRAW_BUTTON;
			a.Name = AwardResources.DrawButton_Name;
			a.Description = AwardResources.DrawButton_Description;
			GameAwards.Add(a);

			// Blank End
			a = new Award();
			a.ID = BLANK_END;
			a.Name = AwardResources.BlankEnd_Name;
			a.Description = AwardResources.BlankEnd_Description;
			GameAwards.Add(a);

			// Steal End
			a = new Award();
			a.ID = STEAL_END;
			a.Name = AwardResources.StealEnd_Name;
			a.Description = AwardResources.StealEnd_Description;
			GameAwards.Add(a);

			// Takeout 100
			a = new Award();
			a.ID = TAKEOUT_100;
			a.Goal = 100;
			a.Increment = 10;
			a.Name = AwardResources.Takeout100_Name;
			a.Description = AwardResources.Takeout100_Description;
			GameAwards.Add(a);

			// Raise Takeout
			a = new Award();
			a.ID = RAISE_TAKEOUT;
			a.Goal = 5;
			a.Increment = 1;
			a.Name = AwardResources.RaiseTakeout_Name;
			a.Description = AwardResources.RaiseTakeout_Description;
			GameAwards.Add(a);

			// Practice 50
			a = new Award();
			a.ID = PRACTICE_50;
			a.Goal = 50;
			a.Increment = 10;
			a.Name = AwardResources.Practice50_Name;
			a.Description = AwardResources.Practice50_Description;
			GameAwards.Add(a);

			// In Target
			a = new Award();
			a.ID = IN_TARGET_10;
			a.Goal = 10;
			a.Increment = 1;
			a.Name = AwardResources.InTarget10_Name;
			a.Description = AwardResources.InTarget10_Description;
			GameAwards.Add(a);
			
			// All Medals
			a = new Award();
			a.ID = ALL_MEDALS;
			a.Name = AwardResources.AllMedals_Name;
			a.Description = AwardResources.AllMedals_Description;
			GameAwards.Add(a);
		}
	}
}
