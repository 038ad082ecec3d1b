/*
 * Scores a skins match. Every end starts worth one skin, and the end's winner is the team owning
 * the front stones in InHouse. A team that scores without hammer, or scores two or more with
 * hammer, takes the skin plus any skins carried over. Otherwise the skin carries over and the
 * hammer team leads the next end. A carry over on the last end adds an extra end and starts a
 * shootout, in which ends add only the carried skins.
 */
using System;
using System.Linq;
using Curling09.Data;
using Microsoft.Xna.Framework;

namespace Curling09
{
    public class SkinsMatchManager : TraditionalMatchManager
    {
        private int[] skinValues;

        private int carryOverValue;

        private int carryOverEnds;

        private bool isShootout;

        public override MatchType MatchType { get { return Curling09.MatchType.Skins; } }

        public bool IsExtraEndsShootout
        {
            get { return isShootout; }
        }

        public SkinsMatchManager(Game game) : base(game)            
        {            
        }

        protected override void OnMatchStarted()
        {
            base.OnMatchStarted();

            this.skinValues = new int[NumberOfEnds];
            for (int i = 0; i < skinValues.Length; i++)
            {
                // Each regular end is worth one skin, indexed from zero while end numbers start at
                // one.
                skinValues[i] = 1;
            }
        }

        protected override void OnEndCompleting(EventArgs<End> e, out Team toLeadNextEnd)
        {
            toLeadNextEnd = null;
            Team winningTeam = null;

            int winnings = 0;
            if (InHouse.Count > 0)
            {
                winningTeam = InHouse[0].Team;
                winnings = 1;
            }

            int i;
            // This loop counts the winner's unbroken run of stones from the front of InHouse. For
            // example, teams A, A, B, A give winnings of 2.
            for (i = 1; i < InHouse.Count; i++)
            {
                if (winningTeam != InHouse[i].Team)
                {
                    break;
                }

                winnings++;
            }

            // Check for 4+
            var iWinningSkip = (winningTeam != null) ? winningTeam.GetSkipInfo() : null;
            // Four or more counted stones raise a FourOrMore event, but only when the winning team
            // has skip info.
            if (winnings >= 4 && iWinningSkip != null)
            {
                OnMatchEvent(MatchEventType.FourOrMore, iWinningSkip);
            }

            int skinValue = 0;
            if (!this.isShootout)
            {
                // End 3 reads skinValues[2]. Shootout ends are skipped here and are worth no new
                // skin of their own.
                skinValue = skinValues[e.Target.Number - 1];
            }

            // Winning team doesn't keep hammer and takes the skin plus any carry over
            if ((winningTeam != null) && ((winningTeam.ID != e.Target.HammerTeam.ID)
                                         || ((winningTeam.ID == e.Target.HammerTeam.ID)
                                             && (winnings > 1))))
            {                
                // For example, the non-hammer team counting 1 stone, or the hammer team counting
                // 2, takes the skin. With 2 skins already carried, a 1-skin end scores 3.
                toLeadNextEnd = winningTeam;
                e.Target.Score[winningTeam] = skinValue + carryOverValue;
                
                // Taking the skin clears the carry over.
                carryOverValue = 0;
                carryOverEnds = 0;
            }
            else
            {
                // Skin carries over to the next end
                toLeadNextEnd = e.Target.HammerTeam;
                carryOverValue += skinValue;
                carryOverEnds += 1;
                
                // A carry over on the last end currently in Ends switches on the shootout and adds
                // another end.
                if (e.Target.Number == Ends.Count)
                {
                    isShootout = true;
                    AddExtraEnd();
                }
            }

            // The per-end stone lists are emptied so that the next end starts counting from
            // nothing.
            Guards.Clear();
            InHouse.Clear();
            Counting.Clear();
        }

        /// <summary>
        /// This override has no body, so nothing runs here when an end completes.
        /// </summary>
        protected override void OnEndCompleted(EventArgs<End> e)
        {
        }
    }
}
