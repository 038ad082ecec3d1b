using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Storage;
using dadooGames.Awards;
using Microsoft.Xna.Framework.Net;

namespace Curling09
{
	/// <summary>
	/// Represents the default player
	/// </summary>
	public class PrimaryPlayer
	{
		#region Public Properties
		
        /// <summary>
        /// Gets/sets the controlling player for Input controls
        /// </summary>
        public PlayerIndex PlayerIndex { get; set; }

        /// <summary>
        /// Is true when this object has not been initialized with a profile
        /// </summary>
        public bool IsDefault { get { return Gamer == null || Gamer.IsDisposed; } }
        
        /// <summary>
        /// Is true while the gamer is online and has networking privileges
        /// </summary>
        public bool IsLiveEnabled{ get{ return !IsDefault && Gamer.IsSignedInToLive && Gamer.Privileges.AllowOnlineSessions; } }
        
        /// <summary>
        /// Gets/sets the gamer attached to this profile
        /// </summary>
        public SignedInGamer Gamer
        {
            get{ return gamer; }
            set
            {
                // GamerChanged fires only on a change from null to a gamer. Swapping one gamer for
                // another, replacing a disposed gamer, or setting null raises nothing.
                SignedInGamer previous = gamer;
                gamer = value;
                if (previous == null && gamer != null)
                {
                    if (GamerChanged != null) { GamerChanged(this, EventArgs.Empty); }
                }
            }
        }

        /// <summary>
        /// Gets/sets network gamer representing this player.
        /// </summary>
        public LocalNetworkGamer NetworkGamer { get; set; }

        /// <summary>
        /// Gets the awards earned by this player.
        /// </summary>
        public PlayerAwards Awards { get; internal set; }
        
        /// <summary>
        /// Gets the match events encountered by this player.
        /// </summary>
        public MatchEventCount MatchEvents { get; internal set; }
        
        /// <summary>
        /// Gets player options.
        /// </summary>
        public Options Options { get; internal set; }
        
        /// <summary>
        /// Gets the game stats.
        /// </summary>
        public GameStats Stats { get; internal set; }
        
        /// <summary>
        /// Gets/sets the date and time the options were last changed.
        /// </summary>
        public DateTime? LastChanged { get; set; }

        /// <summary>
        /// Gets/sets a value that indicates whether or not to allow 
        /// saving the options file.
        /// </summary>
        public bool EnableSaving { get; set; }
        
        /// <summary>
        /// Gets the last match settings
        /// </summary>
        public MatchSettings LastMatchSettings { get; internal set; }

		#endregion //Properties

		#region Events
		/// <summary>
		/// Called when Gamer changes in value from null to a new gamer.
		/// </summary>
		public event EventHandler GamerChanged;
		#endregion //Events

		#region Initialization

		/// <summary>
		/// Default constructor
		/// </summary>
		public PrimaryPlayer()
		{
            // Every section starts as an empty instance, so none is null even for a default
            // player.
            Awards = new PlayerAwards();
            MatchEvents = new MatchEventCount();
            Options = new Options();
            Stats = new GameStats();
            LastMatchSettings = new MatchSettings();
		}

		#endregion //Initialization

		#region fields and properties

		private SignedInGamer gamer;
		
		#endregion //fields and properties
	}

	/// <summary>
	/// Additional methods for the PrimaryPlayer.
	/// </summary>
	public static class PrimaryProfileExtensions
	{
		/// <summary>
		/// Updates the Presence mode for this player.
		/// </summary>
		/// <param name="player">This player.</param>
		/// <param name="mode">The Presence mode.</param>
		public static void UpdatePresence(this PrimaryPlayer player, Microsoft.Xna.Framework.GamerServices.GamerPresenceMode mode)
		{
			// Does nothing for a null player, a player with no gamer, or a player whose gamer is
			// disposed, since IsDefault covers both of the last two cases.
			if (player != null && !player.IsDefault)
			{
				player.Gamer.Presence.PresenceMode = mode;
			}
		}

		/// <summary>
		/// Updates the Presence value for this player.
		/// </summary>
		/// <param name="player">This player.</param>
		/// <param name="mode">The Presence mode.</param>
		/// <param name="value">The arbitrary Presence value.</param>
		public static void UpdatePresence(this PrimaryPlayer player, Microsoft.Xna.Framework.GamerServices.GamerPresenceMode mode, int value)
		{
			// Same guard as above. The mode is set before the value that goes with it.
			if (player != null && !player.IsDefault)
			{
				player.Gamer.Presence.PresenceMode = mode;
				player.Gamer.Presence.PresenceValue = value;
			}
		}
	}
}
