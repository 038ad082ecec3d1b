using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.Net;
using FarseerGames.FarseerPhysics;
using Curling09.Data;
using Curling09.AI;
using Curling09.Net;

namespace Curling09
{
    /// <summary>
    /// Implements a match manager for a curling game.
    /// </summary>
    public abstract class MatchManagerBase : GameComponent, IShotOrderProvider, IEqualityComparer<MatchSetting>
    {
        #region Private Fields

        /// <summary>
        /// Holds the current set of stone physics.
        /// </summary>
        StonePhysics[] stonePhysics;

        /// <summary>
        /// Holds a cache of the previous set stone physics. 
        /// This cache is where physics are stored and used when restoring
        /// stone positions.
        /// </summary>
        StonePhysicsHistory[] history;

        /// <summary>
        /// Holds the number of ends that are completed. This value
        /// is used by computer players to better make decisions.
        /// </summary>
        int numberOfEndsCompleted;

        #endregion

        #region Constants

        /// <summary>
        /// Maximum angular velocity constant used by the framework to prevent
        /// stones from spinning faster than the maximum value.
        /// </summary>
        const float MAXIMUM_ANGULAR_VELOCITY = 6.5f;

        /// <summary>
        /// A string format that holds matchup recordings.
        /// </summary>
        const string TEAM_STATS_FORMAT = "({0}-{1}-{2})";

        #endregion

        #region Protected Fields

        /// <summary>
        /// Holds the match details.
        /// </summary>
        protected Match match;

        /// <summary>
        /// Holds the farseer physics simulator.
        /// </summary>
        protected PhysicsSimulator simulation;

        /// <summary>
        /// Indicates that this game is paused.
        /// </summary>
        protected bool paused;

        /// <summary>
        /// Holds the current shot.
        /// </summary>
        protected Shot currentShot;

        /// <summary>
        /// Holds the match speed.
        /// </summary>
        MatchSpeed currentSpeed;

        /// <summary>
        /// Holds the previous match speed.
        /// </summary>
        MatchSpeed previousSpeed;

        /// <summary>
        /// Holds the current stone.
        /// </summary>
        protected StonePhysics currentStone;

        /// <summary>
        /// Holds the previous stone.
        /// </summary>
        protected StonePhysics previousStone;

        /// <summary>
        /// Holds the sweeping stone.
        /// </summary>
        protected StonePhysics sweepingStone;

        /// <summary>
        /// Holds the most recent curling force.
        /// </summary>
        Vector2 curlingForce;

        #endregion

        #region Fields

        /// <summary>
        /// Indicates that a shot is in progress.
        /// </summary>
        bool shotInProgress;

        /// <summary>
        /// Holds the last shot velocity.
        /// </summary>
        float lastShotVelocity;

        /// <summary>
        /// Holds the sheet area.
        /// </summary>
        RectangularArea areaSheet;

        /// <summary>
        /// Holds the play area.
        /// </summary>
        RectangularArea areaPlay;

        /// <summary>
        /// Holds the house area.
        /// </summary>
        CircularArea areaHouse;

        /// <summary>
        /// Holds a list of teams ordered by shooting order.
        /// </summary>
        List<Team> shootingOrder;

        /// <summary>
        /// Holds a mapping of shot velocity ranges.
        /// </summary>
        Range<float>[] shotTypes;

        /// <summary>
        /// Indicates that this match requires a ready state.
        /// </summary>
        bool isAwaitingReadyState;

        /// <summary>
        /// Indicates that the timer is enabled.
        /// </summary>
        bool timerEnabled;

        /// <summary>
        /// Holds the timer duration.
        /// </summary>
        float timerDuration;

        /// <summary>
        /// Holds the timer progress.
        /// </summary>
        float timerProgress;

        #endregion

        #region Networking

        /// <summary>
        /// Holds a mapping of match settings to values.
        /// </summary>
        Dictionary<MatchSetting, int> networkSettings;

        /// <summary>
        /// Holds the network session that manages this multiplayer match.
        /// </summary>
        NetworkSession networkSession;

        /// <summary>
        /// Holds the network writer instance that write network-specific items.
        /// </summary>
        NetworkWriter networkWriter;

        /// <summary>
        /// Holds the network reader instance that reads network-specific items.
        /// </summary>
        NetworkReader networkReader;

        /// <summary>
        /// Holds a list of team IDs from the local instance.
        /// </summary>
        List<int> localTeamIds;

        /// <summary>
        /// Holds a list of team IDs that are ready to proceed.
        /// </summary>
        List<int> readyTeamIds;

        /// <summary>
        /// Holds the current synchronization ID.
        /// </summary>
        int networkSyncID;

        #endregion

        public abstract MatchType MatchType { get; }

        public virtual bool IsCompetitive
        {
            get { return this.MatchType != MatchType.Practice && this.MatchType != MatchType.Tutorial; }
        }


        #region Properties
        /// <summary>
        /// Gets the Physics collection that contains physics calculations
        /// for stones on the sheet.
        /// </summary>
        public StonePhysics[] Physics
        {
            get { return stonePhysics; }
        }

        /// <summary>
        /// Gets match result. In completed state, it is the 
        /// final result. In progress state, it is a current score.
        /// </summary>
        public Result Score
        {
            get { return match.Score; }
        }

        /// <summary>
        /// Gets the teams competing in this match.
        /// </summary>
        public List<Team> Teams
        {
            get { return match.Teams; }
        }

        /// <summary>
        /// Gets the current status of this match.
        /// </summary>
        public MatchStatus Status
        {
            get { return match.Status; }
        }

        /// <summary>
        /// Gets the total number of ends for this match.
        /// </summary>
        public int NumberOfEnds
        {
            get { return match.NumberOfEnds; }
            set { this.match.NumberOfEnds = value; }
        }

        /// <summary>
        /// Gets the number of ends that has been completed.
        /// </summary>
        public int NumberOfEndsCompleted
        {
            get { return numberOfEndsCompleted; }
        }

        /// <summary>
        /// Gets the number of extra ends required.
        /// </summary>
        public int NumberOfExtraEnds
        {
            get { return match.NumberOfExtraEnds; }
        }

        /// <summary>
        /// Gets the number of shots available per team.
        /// </summary>
        public int NumberOfShotsPerTeam
        {
            get { return match.NumberOfShotsPerTeam; }
            set { this.match.NumberOfShotsPerTeam = value; }
        }

        /// <summary>
        /// Gets a collection of end objects for this match.
        /// </summary>
        internal List<End> Ends
        {
            get { return match.Ends; }
        }

        /// <summary>
        /// Gets a value indicating whether this match is paused, or,
        /// for local matches, whether the game is inactive.
        /// </summary>
        public bool IsPaused
        {
            get
            {
                bool status = paused;
                // Local matches also count as paused while the game window is inactive.
                if (!status && IsLocal)
                {
                    status = !Game.IsActive;
                }

                return status;
            }
        }

        /// <summary>
        /// Gets or sets the speed of the match.
        /// </summary>
        public MatchSpeed Speed
        {
            get { return currentSpeed; }
            set
            {
                currentSpeed = value;
                // The change hook runs only when the speed actually differs from the last value
                // set.
                if (currentSpeed != previousSpeed)
                {
                    OnMatchSpeedChanged();
                }

                previousSpeed = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether we should prevent shooting or not.
        /// </summary>
        public bool PreventShooting { get; set; }

        /// <summary>
        /// Gets the current stone in play.
        /// </summary>
        public StonePhysics CurrentStone
        {
            get { return currentStone; }
        }

        /// <summary>
        /// Gets or sets the time limit, in seconds, that a player
        /// have to make a shot on his turn before being skipped.
        /// </summary>
        public int ShotTimeout
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the player information of the current user.
        /// </summary>
        public PlayerInfo CurrentPlayerInfo { get; private set; }

        /// <summary>
        /// Gets the previous stone in past (if applicable).
        /// </summary>
        public StonePhysics PreviousStone
        {
            get { return previousStone; }
        }

        /// <summary>
        /// Gets or sets the sweeping stone by UI
        /// </summary>
        public StonePhysics SweepingStone
        {
            get { return sweepingStone; }
            set
            {
                // The stone losing sweeping focus has its sweeping reset to zero, so it does not
                // keep the effect.
                if (sweepingStone != null)
                {
                    sweepingStone.ApplySweeping(0);
                }

                sweepingStone = value;
            }
        }

        /// <summary>
        /// Gets or sets the sweeping speed.
        /// </summary>
        public float SweepingSpeed { get; set; }

        /// <summary>
        /// Gets or sets the stone curl strategy.
        /// </summary>
        public IStoneCurlProvider CurlProvider { get; set; }

        /// <summary>
        /// Gets a value indicating that a shot is in progress.
        /// </summary>
        public bool ShotInprogress
        {
            get { return shotInProgress; }
        }

        /// <summary>
        /// Gets a rectangle area that describes the sheet in its entirety.
        /// </summary>
        protected RectangularArea SheetArea
        {
            get { return areaSheet; }
        }

        /// <summary>
        /// Gets a rectangle area that describes the playing area of the sheet.
        /// </summary>
        public RectangularArea PlayArea
        {
            get { return areaPlay; }
        }

        /// <summary>
        /// Gets a circle area that describes the house area of the sheet.
        /// </summary>
        public CircularArea HouseArea
        {
            get { return areaHouse; }
        }

        /// <summary>
        /// Raised when the match has started.
        /// </summary>
        public event EventHandler MatchStarted;

        /// <summary>
        /// Gets an ordered collection of teams that determine the
        /// shooting order in this match.
        /// </summary>
        public List<Team> ShootingOrder
        {
            get { return shootingOrder; }
        }

        /// <summary>
        /// Gets the team occupying the hammer.
        /// </summary>
        public Team HammerTeam
        {
            // The last team in the shooting order holds the hammer. This throws if the order is
            // empty, as it is before StartMatch or a MatchStart packet.
            get { return shootingOrder[shootingOrder.Count - 1]; }
        }

        /// <summary>
        /// Indicates the shot information object that is currently active.
        /// </summary>
        public ShotInfoTable ShotInfoTable { get; set; }

        /// <summary>
        /// Gets the cover map that is used from AI computational purposes.
        /// </summary>
        public CoverMap CoverMap { get; private set; }

        /// <summary>
        /// Gets a value indicating whether cover map is
        /// enabled or not.
        /// </summary>
        protected virtual bool CoverMapEnabled
        {
            get { return true; }
        }

        /// <summary>
        /// Gets the remaining number of shots left in this match.
        /// </summary>
        public virtual int ShotsRemaining
        {
            get { return match.ShotsRemaining; }
        }

        /// <summary>
        /// Gets a value indicating whether this match is local or network.
        /// </summary>
        public bool IsLocal { get; private set; }

        /// <summary>
        /// Gets a value indicating whether all teams are ready or not.
        /// </summary>
        public bool IsReady { get; private set; }

        /// <summary>
        /// Gets a value indicating whether we need a ready state or not.
        /// </summary>
        protected bool RequiresReadyState
        {
            get { return isAwaitingReadyState; }
        }

        public Curling09.Data.Sheet Sheet { get; set; }

        /// <summary>
        /// Gets the network session that this match is playing in.
        /// </summary>
        public NetworkSession NetworkSession
        {
            get { return networkSession; }
        }

        /// <summary>
        /// Gets a value indicating whether we are network synchronized or not.
        /// </summary>
        protected bool IsNetworkSynchronized { get; private set; }

        /// <summary>
        /// Gets a value indicating the random number generator that is
        /// used by this match.
        /// </summary>
        protected Random Random { get; private set; }

        /// <summary>
        /// Gets a value between 0 and 1 indicating the next random
        /// number in a sequence.
        /// </summary>
        protected float RandomValue
        {
            // The value lies in [0, 1) and comes from the synchronized generator on networked
            // matches.
            get { return (float)Random.NextDouble(); }
        }

        /// <summary>
        /// Gets a value indicating the shot info packet reader that is used in
        /// network packet synchronization.
        /// </summary>
        public ShootPacketReader ShotInfoReader { get; private set; }

        /// <summary>
        /// Gets the aim info packet reader.
        /// </summary>
        public AimPacketReader AimInfoReader { get; private set; }

        /// <summary>
        /// Gets a value indicating the shot complete packet reader that is used in
        /// network packet synchronization.
        /// </summary>
        protected ShotCompletePacketReader ShotCompleteReader { get; private set; }

        /// <summary>
        /// Gets a value indicating the sweeping packet reader that is used
        /// in network packet synchronization.
        /// </summary>
        protected SweepingPacketReader SweepingReader { get; private set; }

        /// <summary>
        /// Gets a value indicating the team inactive packet reader that is used in 
        /// network packet synchronization.
        /// </summary>
        protected TeamInactivePacketReader TeamInactiveReader { get; private set; }

        /// <summary>
        /// Gets a value indicating the team new packet reader that is used in
        /// network packet synchronization.
        /// </summary>
        protected TeamNewPacketReader TeamNewReader { get; private set; }

        /// <summary>
        /// Gets a value indicating the team list packet reader that is used
        /// in network packet synchronization.
        /// </summary>
        protected TeamListPacketReader TeamListReader { get; private set; }

        /// <summary>
        /// Gets a value indicating the team color packet reader that is used
        /// in network packet synchronization.
        /// </summary>
        protected TeamColorPacketReader TeamColorReader { get; private set; }

        /// <summary>
        /// Gets a value indicating the team ready color packet reader that is used
        /// in network packet synchronization.
        /// </summary>
        protected TeamReadyPacketReader TeamReadyReader { get; private set; }

        /// <summary>
        /// Gets a value indicating the match start packet reader that is used in
        /// network packet synchronization.
        /// </summary>
        protected MatchStartPacketReader MatchStartReader { get; private set; }

        /// <summary>
        /// Gets a value indicating the shot timer expire packet reader that is used in 
        /// network packet syncrhonization.
        /// </summary>
        protected EmptyPacketReader ShotTimerExpireReader { get; private set; }

        /// <summary>
        /// Gets a value indicating the settings packet reader that is used in
        /// network packet synchronization.
        /// </summary>
        protected SettingsUpdatePacketReader SettingsReader { get; private set; }

        /// <summary>
        /// Gets a value indicating the sync reader that is used in network
        /// packet synchronization.
        /// </summary>
        protected SyncPacketReader SyncReader { get; private set; }

        /// <summary>
        /// Gets a value indicating the team stats that is used in network 
        /// packet synchronization.
        /// </summary>
        protected TeamStatsPacketReader TeamStatsReader { get; private set; }
        #endregion

        #region Events

        /// <summary>
        /// Occurs when a match start request is made.
        /// </summary>
        public event EventHandler MatchStartRequest;

        /// <summary>
        /// Occurs when an extra end is added.
        /// </summary>
        public event EventHandler ExtraEnd;

        /// <summary>
        /// Occurs when network settings are updated.
        /// </summary>
        public event EventHandler NetworkSettingsChanged;

        /// <summary>
        /// Raise when the match is completed.
        /// </summary>
        public event CurlingEventHandler<Result> MatchCompleted;

        /// <summary>
        /// Raised before the end is started.
        /// </summary>
        public event CurlingEventHandler<End> EndPrepared;

        /// <summary>
        /// Raised when an end has started.
        /// </summary>
        public event CurlingEventHandler<End> EndStarted;

        /// <summary>
        /// Raised when an end has completed.
        /// </summary>
        public event CurlingEventHandler<End> EndCompleted;

        /// <summary>
        /// Raised when a shot is skipped.
        /// </summary>
        public event CurlingEventHandler<Shot> ShotSkipped;

        /// <summary>
        /// Raised when a shot has started.
        /// </summary>
        public event CurlingEventHandler<Shot> ShotStarted;

        /// <summary>
        /// Raised when a shot is being shooted.
        /// </summary>
        public event EventHandler Shooting;

        /// <summary>
        /// Raised when a shot is completed.
        /// </summary>
        public event CurlingEventHandler<Shot> ShotCompleted;

        /// <summary>
        /// Raised when a player joins the network session.
        /// </summary>
        public event CurlingEventHandler<PlayerInfo> PlayerJoined;

        /// <summary>
        /// Raised when a stone collides with another stone.
        /// </summary>
        public event CollisionHandler StoneCollision;

        /// <summary>
        /// Raised when a match event has occurred.
        /// </summary>
        public event MatchEventHandler MatchEvent;
        #endregion

        #region Protected Properties
        protected Vector2 AimingInformation { get; private set; }

        protected bool UpdateStatus { get; set; }
        #endregion
        #region Constructor

        public MatchManagerBase(Game game)
            : base(game)
        {
            simulation = new PhysicsSimulator(Vector2.Zero);
            simulation.Iterations = 20;
            simulation.AllowedPenetration = 0.001f;

            Speed = MatchSpeed.Normal;

            Random = new Random();
            // The manager itself supplies key equality and hashing for the settings table,
            // comparing MatchSetting values directly.
            networkSettings = new Dictionary<MatchSetting, int>(this);
            CurlProvider = new StoneCurlProvider();
            shootingOrder = new List<Team>();
            localTeamIds = new List<int>();
            readyTeamIds = new List<int>();

            Curling09.Data.Sheet sheet = new Sheet();
            Sheet.SheetDimensions dimensions = sheet.Dimensions;
            dimensions.Width = 4.75f;
            dimensions.Length = 44.51f;
            dimensions.FootLineToBackLine = 3.05f;
            dimensions.FootLineToHack = 1.22f;
            dimensions.BackLineToTeeLine = 1.83f;
            dimensions.TeeLineToHogLine = 6.4f;
            dimensions.HogLineThickness = 0.1f; // Value doesn't conform to standard.
            dimensions.OtherLineThickness = 0.0127f; // Value doesn't conform to standard.
            Sheet = sheet;

            areaSheet = new RectangularArea();
            areaSheet.Width = Conversions.MetersToUnits(dimensions.Width);
            areaSheet.Height = Conversions.MetersToUnits(dimensions.Length);
            // The sheet is centered on X = 0 and runs from Y = 0 to its full length along +Y.
            areaSheet.X = -areaSheet.Width / 2f;
            areaSheet.Y = 0;

            areaPlay = new RectangularArea();
            areaPlay.X = -areaSheet.Width / 2f;
            // The play area starts at the hog line, which is FootLineToBackLine +
            // BackLineToTeeLine + TeeLineToHogLine (3.05 + 1.83 + 6.4 = 11.28 m) short of the far
            // end. It runs 8.23 m to the back line plus an extra 4.8 units past it.
            areaPlay.Y = areaSheet.Height
                        - Conversions.MetersToUnits(dimensions.FootLineToBackLine
                        + dimensions.BackLineToTeeLine + dimensions.TeeLineToHogLine);
            areaPlay.Width = areaSheet.Width;
            areaPlay.Height = Conversions.MetersToUnits(
                        dimensions.BackLineToTeeLine + dimensions.TeeLineToHogLine) + 4.8f;

            areaHouse = new CircularArea();
            // The house is centered on the tee line, 3.05 + 1.83 = 4.88 m short of the far end of
            // the sheet. The radius below is also given in meters and converted to units.
            areaHouse.Center = new Vector2(0, areaSheet.Height -
                Conversions.MetersToUnits(dimensions.FootLineToBackLine + dimensions.BackLineToTeeLine));
            areaHouse.Radius = Conversions.MetersToUnits(1.8288f);

            // Each slot is indexed by the integer value of ShotType in GetShotTypeVelocityRange,
            // so the order of these entries must follow that enum. The values 40 and 60 are shared
            // endpoints of neighbouring ranges.
            shotTypes = new Range<float>[4];
            shotTypes[0] = new Range<float>(0f, 20f);
            shotTypes[1] = new Range<float>(25f, 40f);
            shotTypes[2] = new Range<float>(40f, 60f);
            shotTypes[3] = new Range<float>(60f, 110f);

            Texture2D tex = game.Content.Load<Texture2D>("AI/coverTemplate");
            // The cover map drops the 4.8-unit margin past the back line, so it covers only hog
            // line to back line.
            CoverMap = new CoverMap(new Vector2(areaPlay.Width, areaPlay.Height - 4.8f), tex);

            IsLocal = true;
            ShotInfoReader = new ShootPacketReader();
            AimInfoReader = new AimPacketReader();
        }

        #endregion

        protected virtual Data.Match CreateMatch()
        {
            return new Data.Match();
        }

        /// <summary>
        /// Initializes this match manager.
        /// </summary>
        public override void Initialize()
        {
            match = CreateMatch();
            match.Sheet = this.Sheet;
            match.ShotOrderProvider = this;

            // Register match class event handlers.
            match.Started += new EventHandler(match_Started);
            match.Completed += new CurlingEventHandler<Result>(match_Completed);
            match.EndPrepared += new CurlingEventHandler<End>(match_EndPrepared);
            match.EndStarted += new CurlingEventHandler<End>(match_EndStarted);
            match.EndCompleted += new CurlingEventHandler<End>(match_EndCompleted);
            match.EndCompleting += new CurlingEventHandler<End>(match_EndCompleting);

            base.Initialize();
        }

        public virtual void UpdateAimInformation(Vector2 aimingInfo)
        {
            this.AimingInformation = aimingInfo;
            this.shouldSendAiming = true;
        }

        private bool shouldSendTeamStats;
        private bool shouldSendAiming;
        private float lastSentSweepingValue;

        public virtual void UpdateNetworking()
        {
            if (!IsLocal)
            {
                networkReader.Read();
                // Send aim info
                if (this.shouldSendAiming)
                {
                    shouldSendAiming = false;
                    networkWriter.Output.Write((byte)PacketType.Aim);
                    // The aim vector is packed into two half-precision floats, so the receiver
                    // gets a reduced-precision copy.
                    networkWriter.Output.Write(new HalfVector2(this.AimingInformation).PackedValue);
                    networkWriter.Write(SendDataOptions.InOrder);
                }

                // Send team stats.
                if (shouldSendTeamStats)
                {
                    shouldSendTeamStats = false;
                    // The primary player's ranked record is sent under the gamer ID of the first
                    // local team found. With no local team, the ID stays -1 and nothing is sent.
                    GameStats stats = ScreenManager.Current.PrimaryPlayer.Stats;
                    int networkGamerID = -1;
                    for (int j = 0; j < match.Teams.Count; j++)
                    {
                        PlayerInfo info = match.Teams[j].GetSkipInfo();
                        if (info.Type == PlayerType.Local)
                        {
                            networkGamerID = (info as LocalPlayerInfo).NetworkGamer.Id;
                            break;
                        }
                    }

                    if (networkGamerID >= 0)
                    {
                        networkWriter.Output.Write((byte)PacketType.TeamStats);
                        networkWriter.Output.Write(networkGamerID);
                        networkWriter.Output.Write(stats.RankedWins);
                        networkWriter.Output.Write(stats.RankedLosses);
                        networkWriter.Output.Write(stats.RankedTies);
                        networkWriter.Write(SendDataOptions.Reliable);
                    }
                }
            }
        }

        /// <summary>
        /// Initializes networking for this local session.
        /// </summary>
        /// <param name="session"></param>
        public virtual void InitializeNetworking(NetworkSession session)
        {
            networkSession = session;
            // Only a Local session type counts as local. Every other session type takes the
            // networked paths and needs the readers and writer created below.
            IsLocal = networkSession.SessionType == NetworkSessionType.Local;

            // Create readers
            ShotCompleteReader = new ShotCompletePacketReader();
            SweepingReader = new SweepingPacketReader();

            TeamInactiveReader = new TeamInactivePacketReader();
            TeamInactiveReader.DataAvailable += TeamInactiveReader_DataAvailable;

            TeamNewReader = new TeamNewPacketReader();
            TeamNewReader.DataAvailable += TeamNewReader_DataAvailable;

            TeamListReader = new TeamListPacketReader();
            TeamListReader.DataAvailable += TeamListReader_DataAvailable;

            TeamColorReader = new TeamColorPacketReader();
            TeamColorReader.DataAvailable += TeamColorReader_DataAvailable;

            MatchStartReader = new MatchStartPacketReader();
            MatchStartReader.DataAvailable += MatchStartReader_DataAvailable;

            ShotTimerExpireReader = new EmptyPacketReader();

            SettingsReader = new SettingsUpdatePacketReader();
            SettingsReader.DataAvailable += SettingsReader_DataAvailable;

            TeamReadyReader = new TeamReadyPacketReader();
            TeamReadyReader.DataAvailable += TeamReadyReader_DataAvailable;

            SyncReader = new SyncPacketReader();
            SyncReader.DataAvailable += SyncReader_DataAvailable;

            TeamStatsReader = new TeamStatsPacketReader();
            TeamStatsReader.DataAvailable += TeamStatsReader_DataAvailable;

            // Create reader/writer pair.
            networkReader = new NetworkReader(session);
            // Own packets are skipped on read, so each handler only ever sees data from other
            // machines.
            networkReader.IgnoreLocal = true;

            networkWriter = new NetworkWriter(session);
            networkWriter.IgnoreLocal = true;

            // Register to the network reader.
            networkReader.Add(PacketType.Shoot, ShotInfoReader.Read);
            networkReader.Add(PacketType.ShotComplete, ShotCompleteReader.Read);
            networkReader.Add(PacketType.Sweeping, SweepingReader.Read);
            networkReader.Add(PacketType.TeamInactive, TeamInactiveReader.Read);
            networkReader.Add(PacketType.TeamNew, TeamNewReader.Read);
            networkReader.Add(PacketType.TeamList, TeamListReader.Read);
            networkReader.Add(PacketType.TeamColor, TeamColorReader.Read);
            networkReader.Add(PacketType.MatchStart, MatchStartReader.Read);
            networkReader.Add(PacketType.ShotTimerExpire, ShotTimerExpireReader.Read);
            networkReader.Add(PacketType.SettingsUpdate, SettingsReader.Read);
            networkReader.Add(PacketType.TeamReady, TeamReadyReader.Read);
            networkReader.Add(PacketType.Sync, SyncReader.Read);
            networkReader.Add(PacketType.TeamStats, TeamStatsReader.Read);

            networkReader.Add(PacketType.Aim, AimInfoReader.Read);
        
            // Figure out if we're host.
            if (networkSession.IsHost)
            {
                // NOTE: This must be synched (TeamNew will be sent when the client
                //       joins, but ID must be synchronized).
                networkSyncID = Convert.ToInt32(DateTime.Now.TimeOfDay.TotalSeconds);
                Random = new Random(networkSyncID);
                IsNetworkSynchronized = true;
                OnNetworkSynchronization();

                // Register network session messages.
                networkSession.GamerJoined += networkSession_GamerJoined;
                networkSession.GamerLeft += networkSession_GamerLeft;
            }
            else
            {
                // Register network session messages.
                networkSession.SessionEnded += networkSession_SessionEnded;
            }
        }

        /// <summary>
        /// Clearing HasData marks the packet consumed. Each DataAvailable handler does this first.
        /// </summary>
        void SyncReader_DataAvailable(object sender, EventArgs e)
        {
            // Data is available.
            SyncReader.HasData = false;

            // Register sync ID value.
            networkSyncID = SyncReader.Data;
            // The Random is reseeded with the host's value, so later RandomValue draws match the
            // host's.
            Random = new Random(networkSyncID);
            IsNetworkSynchronized = true;
            OnNetworkSynchronization();
        }

        /// <summary>
        /// Occurs when network synchronization is established.
        /// </summary>
        protected virtual void OnNetworkSynchronization()
        {
        }

        void MatchStartReader_DataAvailable(object sender, EventArgs e)
        {
            // Data is available in the match start reader.
            MatchStartReader.HasData = false;
            // The shooting order is rebuilt entirely from the host's list. An ID with no matching
            // team adds a null entry.
            shootingOrder.Clear();

            for (int i = 0; i < MatchStartReader.Data.Count; i++)
            {
                shootingOrder.Add(FindByID(MatchStartReader.Data[i].TeamID));
            }

            if (MatchStartRequest != null)
            {
                MatchStartRequest(this, EventArgs.Empty);
            }
        }

        void TeamReadyReader_DataAvailable(object sender, EventArgs e)
        {
            // Read team ready packet.
            TeamReadyReader.HasData = false;

            // Every access to readyTeamIds goes under this same lock. Duplicate IDs are allowed,
            // because AreAllTeamsReady only tests with Contains.
            lock (readyTeamIds)
            {
                foreach (int teamId in TeamReadyReader.Data)
                {
                    readyTeamIds.Add(teamId);
                }
            }

            // Check to see if we're ready.
            if (AreAllTeamsReady())
            {
                IsReady = true;
            }
        }

        void SettingsReader_DataAvailable(object sender, EventArgs e)
        {
            // Data is available in the settings packet reader.
            SettingsReader.HasData = false;
            bool changed = false;
            // Settings are applied only before the match starts. Packets that arrive later are
            // consumed and ignored.
            if (Status == MatchStatus.Ready)
            {
                foreach (SettingsUpdatePacketReader.Packet packet in SettingsReader.Data)
                {
                    if (UpdateSetting((MatchSetting)packet.Setting, packet.Value))
                    {
                        changed = true;
                    }
                }
            }

            if (changed && NetworkSettingsChanged != null)
            {
                NetworkSettingsChanged(this, EventArgs.Empty);
            }
        }

        void TeamInactiveReader_DataAvailable(object sender, EventArgs e)
        {
            // We are in the ready state, inactive teams may be removed.
            TeamInactiveReader.HasData = false;
            int id = TeamInactiveReader.Data;
            Team target = FindByID(id);
            if (target != null)
            {
                // Before the match starts, the team is removed outright. Once it has started, the
                // team only becomes inactive, so the team count that sized the physics arrays, and
                // the stone sequences indexed into them, stay unchanged.
                if (Status == MatchStatus.Ready)
                {
                    match.RemoveTeam(target);
                }
                else
                {
                    target.Active = false;
                    // Marking a team inactive can complete the ready state, so the check is
                    // repeated here.
                    if (RequiresReadyState && AreAllTeamsReady())
                    {
                        IsReady = true;
                    }
                }
            }
        }

        void TeamColorReader_DataAvailable(object sender, EventArgs e)
        {
            // We are in the ready state, colors may be updated.
            TeamColorReader.HasData = false;

            TeamColorPacketReader.Packet packet = TeamColorReader.Data;
            Team target = FindByID(packet.TeamID);
            if (target != null)
            {
                // Update the color.
                target.Color = packet.Color;
            }
        }

        void TeamStatsReader_DataAvailable(object sender, EventArgs e)
        {
            TeamStatsReader.HasData = false;

            TeamStatsPacketReader.Packet packet = TeamStatsReader.Data;
            Team target = FindByID(packet.TeamID);
            if (target != null)
            {
                PlayerInfo info = target.GetSkipInfo();
                if (info.Type == PlayerType.Network)
                {
                    (info as NetworkPlayerInfo).Stats = String.Format(TEAM_STATS_FORMAT,
                        packet.RankedWins, packet.RankedLosses, packet.RankedTies);
                }
            }

            // When the host receives a client's stats, it queues its own stats in reply, so both
            // sides show each other's record.
            if (networkSession != null && networkSession.IsHost)
            {
                shouldSendTeamStats = true;
            }
        }

        void TeamListReader_DataAvailable(object sender, EventArgs e)
        {
            // We are in the ready state, teams may be added (when we receive
            // a start call from the host).
            TeamListReader.HasData = false;

            if (Status == MatchStatus.Ready)
            {
                foreach (TeamListPacketReader.Packet packet in TeamListReader.Data)
                {
                    Team team = new Team(packet.Color);
                    team.ID = packet.TeamID;

                    // Create a player for this teawm.
                    AddNetworkedTeamPlayer(team, networkSession.FindGamerById(packet.NetworkGamerID));

                    // Add this team
                    AddTeam(team);
                }

                // Stats are queued after the team list is built, so the receiving team can be
                // found by its ID.
                shouldSendTeamStats = true;
            }
        }

        void TeamNewReader_DataAvailable(object sender, EventArgs e)
        {
            // We are in the ready state, teams may be added.
            TeamNewReader.HasData = false;

            if (Status == MatchStatus.Ready)
            {
                TeamNewPacketReader.Packet packet = TeamNewReader.Data;
                Team team = new Team(packet.Color);
                team.ID = packet.TeamID;

                // Create a player for this teawm.
                AddNetworkedTeamPlayer(team, networkSession.FindGamerById(packet.NetworkGamerID));

                // Add this team
                AddTeam(team);

                shouldSendTeamStats = true;
            }
        }

        /// <summary>
        /// Adds a network player to a team.
        /// </summary>
        /// <param name="team">Team to add to.</param>
        /// <param name="gamer">Network gamer associated with this player.</param>
        void AddNetworkedTeamPlayer(Team team, NetworkGamer gamer)
        {
           // Create a player for this teawm.
           Player player = new Player(team, gamer.Gamertag);
           team.AddPlayer(player);

           // A local player may be in a network screen and local matchups
           if (gamer.IsLocal &&
               gamer is LocalNetworkGamer)
           {
               LocalNetworkGamer localGamer = gamer as LocalNetworkGamer;
               LocalPlayerInfo info = new LocalPlayerInfo(localGamer.SignedInGamer.PlayerIndex);
               info.NetworkGamer = localGamer;
               player.Tag = info;

               if (PlayerJoined != null)
               {
                   PlayerJoined(new EventArgs<PlayerInfo>(info));
               }
           }
           else // Network player.
           {
               NetworkPlayerInfo info = new NetworkPlayerInfo();
               info.NetworkGamer = gamer;
               player.Tag = info;

               if (PlayerJoined != null)
               {
                   PlayerJoined(new EventArgs<PlayerInfo>(info));
               }
           }
        }

        void networkSession_SessionEnded(object sender, NetworkSessionEndedEventArgs e)
        {
            // A session that ends before the match starts discards the match. After it starts, the
            // match is completed so the completion handlers still run.
            if (Status == MatchStatus.Ready)
            {
                ScreenManager.Current.DisposeMatch(null);
            }
            else
            {
                // Completing the match raises the completed handlers itself (match_Completed).
                if (match.Status == MatchStatus.InProgress)
                {
                    match.Complete();
                }
                else
                {
                    OnMatchCompleting();
                    OnMatchCompleted(new EventArgs<Result>(Score));
                    if (MatchCompleted != null)
                    {
                        MatchCompleted(new EventArgs<Result>(Score));
                    }
                }
            }
        }

        /// <summary>
        /// Occurs when a gamer joins this network session.
        /// </summary>
        /// <param name="sender">Sender of this message.</param>
        /// <param name="e">Event arguments.</param>
        protected void networkSession_GamerJoined(object sender, GamerJoinedEventArgs e)
        {
            if (Status == MatchStatus.Ready)
            {
                // Create a new team.
                Team team = new Team(NewTeamColor());
                team.ID = e.Gamer.Id;

                // Create team and register this gamer.
                AddNetworkedTeamPlayer(team, e.Gamer);
                AddTeam(team);

                // Only forward the team list to all clients if there is another team in match teams.
                if (!IsLocal && match.Teams.Count > 1)
                {
                    networkWriter.Output.Write((byte)PacketType.Sync);
                    networkWriter.Output.Write(networkSyncID);
                    networkWriter.Write(e.Gamer, SendDataOptions.ReliableInOrder);

                    networkWriter.Output.Write((byte)PacketType.TeamList);
                    // The count excludes the joining team, which is announced separately through
                    // the TeamNew packet below.
                    networkWriter.Output.Write(match.Teams.Count - 1);
                    foreach (Team matchTeam in match.Teams)
                    {
                        if (matchTeam.ID != team.ID)
                        {
                            networkWriter.Output.Write(matchTeam.ID);
                            networkWriter.Output.Write(matchTeam.Color.R);
                            networkWriter.Output.Write(matchTeam.Color.G);
                            networkWriter.Output.Write(matchTeam.Color.B);
                            networkWriter.Output.Write(matchTeam.Active);
                            // Networked team IDs are gamer IDs (set in GamerJoined), so the ID is
                            // written again at gamer-ID width. TeamListReader resolves the gamer
                            // through this field with FindGamerById.
                            networkWriter.Output.Write((byte)matchTeam.ID);
                        }
                    }

                    networkWriter.Write(e.Gamer, SendDataOptions.ReliableInOrder);

                    // Send new team packet.
                    networkWriter.Output.Write((byte)PacketType.TeamNew);
                    networkWriter.Output.Write(team.ID);
                    networkWriter.Output.Write(team.Color.R);
                    networkWriter.Output.Write(team.Color.G);
                    networkWriter.Output.Write(team.Color.B);
                    networkWriter.Output.Write(team.Active);
                    networkWriter.Output.Write(e.Gamer.Id);
                    networkWriter.Write(SendDataOptions.ReliableInOrder);

                    // Send network settings packet.
                    networkSettings.Clear();
                    FillSettings(networkSettings);

                    networkWriter.Output.Write((byte)PacketType.SettingsUpdate);
                    networkWriter.Output.Write(networkSettings.Count);
                    foreach (MatchSetting key in networkSettings.Keys)
                    {
                        networkWriter.Output.Write((int)key);
                        networkWriter.Output.Write(networkSettings[key]);
                    }

                    networkWriter.Write(e.Gamer, SendDataOptions.ReliableInOrder);
                }
            }
        }

        /// <summary>
        /// Occurs when a gamer left this network session.
        /// </summary>
        void networkSession_GamerLeft(object sender, GamerLeftEventArgs e)
        {
            int id = e.Gamer.Id;
            Team target = null;
            for (int i = 0; i < match.Teams.Count; i++)
            {
                if (match.Teams[i].ID == id)
                {
                    target = match.Teams[i];
                    break;
                }
            }

            // Remove a team who's ID is the same as the leaving gamer.
            if (target != null)
            {
                // If ready, remove from teams; otherwise mark as inactive.
                if (Status == MatchStatus.Ready)
                {
                    match.RemoveTeam(target);
                }
                else
                {
                    target.Active = false;
                }

                // Only active teams count. With one or none left after the match has started, the
                // match is completed. Before it starts, nothing more happens.
                int teamCount = 0;
                for (int i = 0; i < match.Teams.Count; i++)
                {
                    if (match.Teams[i].Active)
                    {
                        teamCount++;
                    }
                }

                if (teamCount <= 1)
                {
                    if (Status == MatchStatus.Ready)
                    {
                        return;
                    }
                    else if (match.Status == MatchStatus.InProgress)
                    {
                        match.Complete();
                    }
                    else
                    {
                        // When the match is not in progress, the completion handler is called
                        // directly, because match.Complete is not used outside that state.
                        match_Completed(new EventArgs<Result>(Score));
                    }
                }
                else
                {
                    if (!IsLocal)
                    {
                        // While two or more teams remain, the remaining clients are told this team
                        // is now inactive.
                        networkWriter.Output.Write((byte)PacketType.TeamInactive);
                        networkWriter.Output.Write(target.ID);
                        networkWriter.Write(SendDataOptions.Reliable);
                    }
                }
            }
        }

        public Range<float> GetShotTypeVelocityRange(ShotType type)
        {
            return shotTypes[(int)type];
        }

        public void ConvertToShotTablePosition(Vector2 simulationPosition,
             out Vector2 shotTablePosition)
        {
            shotTablePosition = new Vector2();

            shotTablePosition.Y = simulationPosition.Y - areaPlay.Y;
            // Y is measured from the start of the play area. X is mirrored around the center, so
            // simulation X = -Width/2 maps to Width and X = +Width/2 maps to 0.
            shotTablePosition.X = (-simulationPosition.X + areaPlay.Width / 2f);
        }

        /// <summary>
        /// Converts a circular area to a vector using the
        /// <see cref="Vector2"/> overload.
        /// </summary>
        /// <param name="area"></param>
        /// <param name="shotTablePosition"></param>
        public void ConvertToShotTablePosition(ICircularArea area, out Vector2 shotTablePosition)
        {
            ConvertToShotTablePosition(area.Center, out shotTablePosition);
        }

        /// <summary>
        /// When overridden in a derived class, picks a team 
        /// color from a stack of colors.
        /// </summary>
        /// <returns>Team color.</returns>
        public virtual Color NewTeamColor()
        {
            // The first color in TEAM_COLORS not used by any team is picked. This throws once
            // every color is taken.
            for (int i = 0; i < CurlingGame.TEAM_COLORS.Count; i++)
            {
                bool exists = false;
                for (int j = 0; j < match.Teams.Count; j++)
                {
                    if (match.Teams[j].Color == CurlingGame.TEAM_COLORS[i])
                    {
                        exists = true;
                        break;
                    }
                }

                if (!exists)
                {
                    return CurlingGame.TEAM_COLORS[i];
                }
            }

            throw new InvalidOperationException("No colors remaining");
        }

        /// <summary>
        /// When overridden in a derived class, adds a team to this match.
        /// </summary>
        /// <param name="team">Team to add.</param>
        public virtual void AddTeam(Team team)
        {
            // NOTE: On local games host should not synchronize
            //       team IDs.
            if (IsLocal && team.ID == 0)
            {
                int max = 0;
                for (int i = 0; i < match.Teams.Count; i++)
                {
                    max = System.Math.Max(match.Teams[i].ID, max);
                }

                team.ID = max + 1;
            }

            match.AddTeam(team);
        }

        /// <summary>
        /// When overridden in a derived class, removes a computer
        /// team from the game.
        /// </summary>
        /// <param name="team">Team to remove.</param>
        public virtual void RemoveComputerTeam(Team team)
        {
            PlayerInfo info = team.GetSkipInfo();
            if (info.Type == PlayerType.AI && IsLocal)
            {
                if (Status == MatchStatus.Ready)
                {
                    match.RemoveTeam(team);
                }
                else
                {
                    team.Active = false;

                    int teamCount = 0;
                    for (int i = 0; i < match.Teams.Count; i++)
                    {
                        if (match.Teams[i].Active)
                        {
                            teamCount++;
                        }
                    }

                    if (teamCount <= 1)
                    {
                        if (match.Status == MatchStatus.InProgress)
                        {
                            match.Complete();
                        }
                        else
                        {
                            match_Completed(new EventArgs<Result>(Score));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When overridden in a derived class, removes a team from the
        /// network match.
        /// </summary>
        /// <param name="team"></param>
        public virtual void RemoveNetworkTeam(Team team)
        {
            PlayerInfo info = team.GetSkipInfo();
            // Only the host may remove a gamer, and never itself. Removal raises GamerLeft on both
            // machines, where the team is handled.
            if (!IsLocal && networkSession.IsHost &&
                info.Type == PlayerType.Network)
            {
                NetworkPlayerInfo netInfo = info as NetworkPlayerInfo;
                if (netInfo != null && 
                    netInfo.NetworkGamer != null &&
                    !netInfo.NetworkGamer.IsDisposed &&
                    !netInfo.NetworkGamer.IsHost)
                {
                    // This call will raise the GamerLeft event on this machine
                    // and the remote machine being removed.
                    netInfo.NetworkGamer.Machine.RemoveFromSession();
                }
            }
        }

        /// <summary>
        /// When overridden in a derived class, removes a team from the
        /// local match.
        /// </summary>
        /// <param name="playerIndex"></param>
        public virtual void RemoveLocalTeam(PlayerIndex playerIndex)
        {
            // Find the team based on the player index.
            foreach (Team team in match.Teams)
            {
                PlayerInfo info = team.GetSkipInfo();
                if (info.Type == PlayerType.Local &&
                    playerIndex == (info as LocalPlayerInfo).PlayerIndex)
                {
                    if (IsLocal)
                    {
                        if (Status == MatchStatus.Ready)
                        {
                            match.RemoveTeam(team);
                        }
                        else
                        {
                            team.Active = false;

                            int teamCount = 0;
                            for (int i = 0; i < match.Teams.Count; i++)
                            {
                                if (match.Teams[i].Active)
                                {
                                    teamCount++;
                                }
                            }

                            if (teamCount <= 1)
                            {
                                if (match.Status == MatchStatus.InProgress)
                                {
                                    match.Complete();
                                }
                                else
                                {
                                    match_Completed(new EventArgs<Result>(Score));
                                }
                            }
                        }
                    }
                    break;
                }
            }
        }

        protected virtual void OnMatchStarted()
        {
        }

        /// <summary>
        /// Match started event handler.
        /// </summary>
        void match_Started(object sender, EventArgs e)
        {
            // Synchronize stones and physics.
            stonePhysics = new StonePhysics[match.Teams.Count * match.NumberOfShotsPerTeam];
            history = new StonePhysicsHistory[stonePhysics.Length];

            for (int i = 0; i < match.Teams.Count; i++)
            {
                foreach (Stone stone in match.Teams[i].Stones)
                {
                    StonePhysics physics = new StonePhysics(stone, simulation);
                    // Stones stay inactive until their shot starts, so unthrown stones take no
                    // part in the simulation.
                    physics.Active = false;
                    physics.Current = false;
                    physics.CollisionHandler = OnStoneCollision;

                    stonePhysics[stone.Sequence] = physics;

                    history[stone.Sequence] = new StonePhysicsHistory(stone);
                }
            }

            OnMatchStarted();
            if (MatchStarted != null)
            {
                MatchStarted(this, e);
            }
        }

        protected virtual void OnMatchCompleting()
        {
        }

        protected virtual void OnMatchCompleted(EventArgs<Result> e)
        {
        }

        /// <summary>
        /// Match completed event handler.
        /// </summary>
        void match_Completed(EventArgs<Result> e)
        {
            currentShot = null;
            currentStone = null;

            OnMatchCompleting();
            OnMatchCompleted(e);

            if (MatchCompleted != null)
            {
                MatchCompleted(e);
            }
        }

        /// <summary>
        /// When overridden in a derived class, adds an extra end
        /// to this match.
        /// </summary>
        /// <returns>True if the end was added.</returns>
        protected virtual bool AddExtraEnd()
        {
            bool added = match.AppendEnd();
            if (added)
            {
                OnExtraEnd();
                if (ExtraEnd != null)
                {
                    ExtraEnd(this, EventArgs.Empty);
                }
            }

            return added;
        }

        protected virtual void OnExtraEnd()
        {
        }

        /// <summary>
        /// When overridden in a derived class, determines that
        /// all teams are ready.
        /// </summary>
        protected virtual bool AreAllTeamsReady()
        {
            bool allReady = true;
            lock (readyTeamIds)
            {
                // Check to see if everyone is ready
                foreach (Team team in match.Teams)
                {
                    // Inactive teams are not waited on, so a team that drops out cannot block the
                    // ready state.
                    if (team.Active && !readyTeamIds.Contains(team.ID))
                    {
                        allReady = false;
                        break;
                    }
                }
            }


            return allReady;
        }

        protected virtual void RequireReadyState()
        {
            isAwaitingReadyState = true;
        }

        protected virtual void ClearReadyState()
        {
            isAwaitingReadyState = false;
            IsReady = false;
            lock (readyTeamIds)
            {
                readyTeamIds.Clear();
            }
        }

        protected virtual void OnEndPrepared(EventArgs<End> e)
        {
        }

        /// <summary>
        /// End prepared event.
        /// </summary>
        void match_EndPrepared(EventArgs<End> e)
        {
            OnEndPrepared(e);
            if (EndPrepared != null)
            {
                EndPrepared(e);
            }

            // Prepare sends a synchronization signal between
            // the two devices. Update our state locally.
            if (IsLocal)
            {
                IsReady = true;
            }
            else
            {   // If we have a local team that was not ready, send their IDs over; otherwise,
                // it's possible to never sync. this is explained below.
                localTeamIds.Clear();
                lock (readyTeamIds)
                {
                    foreach (Team team in match.Teams)
                    {
                        if (team.Active)
                        {
                            PlayerInfo info = team.GetSkipInfo();
                            if (info.Type != PlayerType.Network)
                            {
                                localTeamIds.Add(team.ID);
                                // Local teams are added to readyTeamIds here as well, because
                                // IgnoreLocal keeps this machine from reading its own TeamReady
                                // packet.
                                readyTeamIds.Add(team.ID);
                            }
                        }
                    }
                }

                // This machine's own active non-network teams count as ready at once and are
                // announced. Without this, a peer could handle the end preparation before learning
                // these teams are ready and never reach the ready state.
                if (localTeamIds.Count > 0)
                {
                    // Send ready status. This is required to fix a bug where the prepareEnd
                    // packet may be received before the teamReady packet.
                    networkWriter.Output.Write((byte)PacketType.TeamReady);
                    networkWriter.Output.Write(localTeamIds.Count);
                    foreach (int teamID in localTeamIds)
                    {
                        networkWriter.Output.Write(teamID);
                    }

                    networkWriter.Write(SendDataOptions.Reliable);
                }

                // Check to see if we're ready.
                if (AreAllTeamsReady())
                {
                    IsReady = true;
                }
            }
        }

        protected virtual void OnEndStarted(EventArgs<End> e)
        {
        }

        /// <summary>
        /// End started event handler.
        /// </summary>
        void match_EndStarted(EventArgs<End> e)
        {
            // Clear stone calculations and stone active status.
            foreach (StonePhysics physics in stonePhysics)
            {
                physics.IsGhost = false;
                physics.Active = false;
                physics.Current = false;
                physics.PositionInfo = SheetPositionInfo.None;
            }

            // Before restoring history status
            // clear the PreviousCalculations stones so that
            // a stone of a team does not possibly stay on the sheet.
            foreach (StonePhysicsHistory physics in history)
            {
                physics.PositionInfo = SheetPositionInfo.None;
            }

            // Register to ShotStarted/ShotSkipped/ShotCompleted matches.
            e.Target.ShotStarted += end_ShotStarted;
            e.Target.ShotSkipped += end_ShotSkipped;
            e.Target.ShotCompleted += end_ShotCompleted;

            OnEndStarted(e);
            if (EndStarted != null)
            {
                EndStarted(e);
            }

            // Clear ready state.
            ClearReadyState();
        }

        protected virtual void OnEndCompleting(EventArgs<End> e, out Team toLeadNextEnd)
        {
            toLeadNextEnd = null;
        }

        /// <summary>
        /// End completing event handler.
        /// </summary>
        void match_EndCompleting(EventArgs<End> e)
        {
            // Check to see if we need a leader (only if one team scored).
            Team leader;
            OnEndCompleting(e, out leader);

            if (leader != null)
            {
                // The leader moves to the front and the teams ahead of it shift back one place,
                // keeping their order. For example, [A, B, C] with leader C becomes [C, A, B],
                // which also changes HammerTeam. The leader must already be in shootingOrder.
                for (int i = shootingOrder.IndexOf(leader); i > 0; i--)
                {
                    shootingOrder[i] = shootingOrder[i - 1];
                }

                shootingOrder[0] = leader;
            }

            if (CoverMapEnabled)
            {
                CoverMap.Clear();
            }
        }

        protected virtual void OnEndCompleted(EventArgs<End> e)
        {
        }

        /// <summary>
        /// End completed event handler.
        /// </summary>
        void match_EndCompleted(EventArgs<End> e)
        {
            // Remove match registrations.
            currentShot = null;
            currentStone = null;
            previousStone = null;

            numberOfEndsCompleted++;

            OnEndCompleted(e);
            if (EndCompleted != null)
            {
                EndCompleted(e);
            }

            if (!IsLocal)
            {
                // Networked matches must pass through the ready state again before the next end.
                RequireReadyState();
            }
        }

        protected virtual void OnShotSkipped(EventArgs<Shot> e)
        {
        }

        /// <summary>
        /// Shot skipped event handler.
        /// </summary>
        void end_ShotSkipped(EventArgs<Shot> e)
        {
            OnShotSkipped(e);
            if (ShotSkipped != null)
            {
                ShotSkipped(e);
            }
        }

        protected virtual void OnShotStarted(EventArgs<Shot> e)
        {
        }

        /// <summary>
        /// Shot started event handler.
        /// </summary>
        void end_ShotStarted(EventArgs<Shot> e)
        {
            currentShot = e.Target;
            // The shot's stone is found by its sequence and placed at the start position, facing
            // -π/2, before listeners are told.
            currentStone = ValidateNextStone(
                stonePhysics[currentShot.Stone.Sequence]);

            currentStone.Position = new Vector2(0, 10f);
            currentStone.Rotation = -MathHelper.PiOver2;
            currentStone.Active = true;
            currentStone.Current = true;

            // Going through the setter zeroes sweeping on the previous stone.
            SweepingStone = currentStone;

            CurrentPlayerInfo = currentStone.Team.GetSkipInfo();

            OnShotStarted(e);
            if (ShotStarted != null)
            {
                ShotStarted(e);
            }

            // A ShotTimeout of zero or less leaves the timer as it is. A positive value restarts
            // the countdown at zero.
            if (ShotTimeout > 0)
            {
                timerEnabled = true;
                timerDuration = (float)ShotTimeout;
                timerProgress = 0;
            }

            // A shot by an inactive team is skipped at once, so play passes to the next shot.
            if (!currentStone.Team.Active)
            {
                SkipCurrentShot();
            }
        }

        protected virtual void OnShotCompleting(EventArgs<Shot> e)
        {
        }

        protected virtual void OnShotCompleted(EventArgs<Shot> e)
        {
        }

        /// <summary>
        /// Shot completed event handler.
        /// </summary>
        void end_ShotCompleted(EventArgs<Shot> e)
        {
            shotInProgress = false;
            // The -1 sentinel makes the completion test in Update fail on the first frame, because
            // any real average velocity is at least zero. The shot cannot complete before the
            // stone has been measured once.
            lastShotVelocity = -1f;
            OnShotCompleting(e);
            previousStone = currentStone;
            currentStone.Current = false;
            currentStone = null;
            SweepingStone = null;

            // For AI purposes.
            if (CoverMapEnabled)
            {
                CoverMap.Clear();
            }

            // Mark all stones in their current position.
            MarkStoneHistory();
            OnShotCompleted(e);

            if (ShotCompleted != null)
            {
                ShotCompleted(e);
            }
        }

        protected virtual StonePhysics ValidateNextStone(StonePhysics stone)
        {
            return stone;
        }

        /// <summary>
        /// Marks current stone absolute positions after the stones are
        /// placed in their particular position on the sheet.
        /// </summary>
        protected virtual void MarkStoneHistory()
        {
            for (int i = 0; i < stonePhysics.Length; i++)
            {
                StonePhysics stone = stonePhysics[i];

                // Every stone is stopped before its position is stored, so the history and cover
                // map hold resting positions.
                stone.Stop();
                if (stone.Active && CoverMapEnabled)
                {
                    Vector2 position;
                    ConvertToShotTablePosition(stone, out position);
                    CoverMap.MarkStone(position);
                }

                // History uses the same index as stonePhysics, which is the stone's Sequence.
                history[i].Position = stone.Position;
                history[i].Rotation = stone.Rotation;
                history[i].PositionInfo = stone.PositionInfo;
            }
        }

        public virtual void ClearUpdateStatus()
        {
            UpdateStatus = false;
        }

        public virtual bool GetUpdateStatus()
        {
            return UpdateStatus;
        }

        #region Update

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (!paused)
            {
                // Calculate average velocity of the moving stones.
                if (currentShot != null && currentStone != null)
                {
                    PlayerInfo info = currentShot.Player.Tag as PlayerInfo;
                    float sum = 0;
                    int count = 0;
                    // Only active stones that are being shot or have been hit count toward the
                    // average. Stones resting untouched on the sheet do not hold the shot open.
                    for (int i = 0; i < Physics.Length; i++)
                    {
                        StonePhysics member = Physics[i];
                        if (member.Active)
                        {
                            if (member.HasCollided || member.Current)
                            {
                                count++;
                                sum += member.Velocity;
                                // A stone outside the sheet area is flagged once and then slowed
                                // on every frame, so a stone that has left the sheet still comes
                                // to rest and lets the shot complete.
                                if (member.HasLeftSheet ||
                                    Utilities.Contains(SheetArea, member) !=
                                    ContainmentType.Contains)
                                {
                                    if (!member.HasLeftSheet)
                                    {
                                        member.HasLeftSheet = true;
                                    }

                                    member.Slow(0.05f);
                                }
                            }
                        }
                    }

                    if (count > 0)
                    {
                        sum /= count;
                    }

                    if (timerEnabled)
                    {
                        timerProgress += (float)gameTime.ElapsedGameTime.TotalSeconds;
                        if (timerProgress > timerDuration)
                        {
                            SkipCurrentShot();
                        }
                    }

                    if (!shotInProgress)
                    {
                        if (currentStone != null &&
                            !currentStone.Team.Active)
                        {
                            SkipCurrentShot();
                        }
                    }
                    else if (lastShotVelocity >= sum && sum < 1f)
                    {
                        CompleteCurrentShot();
                    }
                    else
                    {
                        // Handle sweeping messages. Host is where all sweeping is
                        // received.
                        // Host/Client interaction (do not send until host or client
                        // confirm via UI).
                        // Client sends...
                        // Host updates local sweeping stone count here (based on button
                        // availability from client).
                        if (!IsLocal)
                        {
                            if (info.Type == PlayerType.Network)
                            {
                                // If we're currently waiting on sweeping data, apply it.
                                if (SweepingReader.HasData)
                                {
                                    SweepingReader.HasData = false;

                                    SweepingPacketReader.Packet packet = SweepingReader.Data;
                                    // The received sequence is bounds-checked before it selects a
                                    // stone.
                                    if (packet.Sequence >= 0 && packet.Sequence < stonePhysics.Length)
                                    {
                                        sweepingStone = stonePhysics[packet.Sequence];
                                        SweepingSpeed = packet.SweepingSpeed;
                                    }
                                }
                            }
                            else if (info.Type == PlayerType.Local &&
                                sweepingStone != null)
                            {
                                // Host/Client interaction (send sweeping message).
                                float currentValue = SweepingSpeed;

                                // Send packet only when the value changes.
                                if (currentValue != lastSentSweepingValue)
                                {
                                    networkWriter.Output.Write((byte)PacketType.Sweeping);
                                    networkWriter.Output.Write(sweepingStone.Stone.Sequence);
                                    networkWriter.Output.Write(SweepingSpeed);
                                    networkWriter.Write(SendDataOptions.InOrder);
                                    lastSentSweepingValue = currentValue;
                                }
                            }
                        }

                        if (sweepingStone != null)
                        {
                            sweepingStone.ApplySweeping(SweepingSpeed);
                        }

                        // Apply curl
                        if (CurlProvider != null && !currentStone.HasCollided)
                        {
                            CurlProvider.GetStoneCurl(currentStone,
                                SweepingSpeed, out curlingForce);
                            currentStone.ApplyCurl(ref curlingForce);
                            currentStone.ApplyCurl(ref curlingForce);
                        }
                    }

                    lastShotVelocity = sum;
                }

                if (match.Status == MatchStatus.InProgress)
                {
                    // Get the number of updates to call (slower, faster determined here).
                    float speedRatio = 0.001f;
                    switch (Speed)
                    {
                        case MatchSpeed.Slower:
                            speedRatio = 0.00033f;
                            break;
                        case MatchSpeed.Faster:
                            speedRatio = 0.003f;
                            break;
                    }

                    // We need to calculate physics between 30 Hz and 60 Hz. There
                    // is no reliable way of getting the computer to execute x amounts
                    // of time per second, so we execute the physics simulation at
                    // 30 Hz minimum. XBOX 360 and Windows will update at full
                    // 60 Hz, however it's not a reliable amount either.
                    simulation.Update(gameTime.ElapsedGameTime.Milliseconds * speedRatio);
                    simulation.Update(gameTime.ElapsedGameTime.Milliseconds * speedRatio);
                    // Status is checked again because stepping the simulation can raise collision
                    // handlers, and they may change the match state before the stones are updated.
                    if (match.Status == MatchStatus.InProgress)
                    {
                        foreach (StonePhysics physics in stonePhysics)
                        {
                            if (physics.Active)
                            {
                                physics.Update();

                                // Spin is clamped to ±6.5 after every stone update, so curl and
                                // collisions can never drive a stone past this rate.
                                if (physics.AngularVelocity < -MAXIMUM_ANGULAR_VELOCITY)
                                {
                                    physics.AngularVelocity = -MAXIMUM_ANGULAR_VELOCITY;
                                }
                                else if (physics.AngularVelocity > MAXIMUM_ANGULAR_VELOCITY)
                                {
                                    physics.AngularVelocity = MAXIMUM_ANGULAR_VELOCITY;
                                }
                            }
                        }
                    }
                }
            }
            // UpdateStatus is set on every frame, including paused ones, until a caller clears it.
            UpdateStatus = true;
        }
        #endregion

        protected virtual void OnStoneCollision(CollisionEventArgs e)
        {
            if (StoneCollision != null)
            {
                StoneCollision(e);
            }
        }

        protected virtual void OnMatchEvent(MatchEventType type, PlayerInfo playerInfo)
        {
            // The per-player count for this event type is incremented before listeners are told.
            playerInfo.MatchEvents[type]++;

            if (MatchEvent != null)
            {
                MatchEvent(type, playerInfo);
            }
        }

        #region Game Logic

        /// <summary>
        /// Points current shot to the shooting signal.
        /// </summary>
        public void Shoot(ShotInfo shotInfo)
        {
            // The shot timer stops even when there is no stone to shoot.
            timerEnabled = false;
            if (currentStone != null)
            {
                SweepingSpeed = 0;
                shotInProgress = true;
                lastShotVelocity = -1f;
                ShootCurrentShot(shotInfo);
            }
        }

        protected StonePhysicsHistory GetPreviousPhysics(StonePhysics stone)
        {
            return history[stone.Stone.Sequence];
        }

        /// <summary>
        /// Starts the current end.
        /// </summary>
        public void StartCurrentEnd()
        {
            if (match.Status == MatchStatus.InProgress &&
                match.CurrentEnd != null)
            {
                match.CurrentEnd.Start();
            }
        }

        public void CompleteMatch()
        {
            if (match.Status == MatchStatus.InProgress)
            {
                match.Complete();
            }
        }

        /// <summary>
        /// Starts the match.
        /// </summary>
        public void StartMatch()
        {
            if (IsLocal ||
                (!IsLocal && networkSession.IsHost))
            {
                // NOTE: On local matches, the first team to be "live"
                //       will always be selected first. This is
                //       purposely left alone, and does not affect
                //       skilled multiplayer games where both players
                //       will have an equal chance of hammer.
                // Create shooting order.
                shootingOrder.Clear();
                foreach (Team item in match.Teams)
                {
                    shootingOrder.Add(item);
                }

                // Randomize shooting order.
                Random rand = new Random();
                Team temp;
                int randPos;

                // This is a Fisher–Yates shuffle. For each i from the end down to 1, slot i is
                // swapped with a random slot in [0, i], so every order is equally likely. It uses
                // its own unseeded Random, so clients receive the resulting order rather than
                // recomputing it.
                for (int i = shootingOrder.Count - 1; i > 0; i--)
                {
                    randPos = rand.Next(i + 1);
                    temp = shootingOrder[randPos];
                    shootingOrder[randPos] = shootingOrder[i];
                    shootingOrder[i] = temp;
                }
            }

            // The order is sent before match.Start so clients rebuild the same list from the
            // MatchStart packet and then raise MatchStartRequest.
            if (!IsLocal && networkSession.IsHost)
            {
                // Send the shooting order before starting the match.
                networkWriter.Output.Write((byte)PacketType.MatchStart);
                networkWriter.Output.Write(shootingOrder.Count);
                foreach (Team team in shootingOrder)
                {
                    networkWriter.Output.Write(team.ID);
                }

                networkWriter.Write(SendDataOptions.Reliable);
            }

            if (!IsLocal && networkSession.IsHost &&
                networkSession.SessionState == NetworkSessionState.Lobby)
            {
                // StartGame is only called while the session is still in the lobby. Calling it
                // again in another state is avoided.
                networkSession.StartGame();
            }

            // this call invokes match_started handler
            // this call invokes End class start() function
            //  that will reset shooting order in the end
            match.Start();
        }

        /// <summary>
        /// Pauses a match.
        /// </summary>
        public void PauseMatch()
        {
            // Network matches cannot be paused. Only local ones set the flag.
            if (IsLocal)
            {
                paused = true;
            }
        }

        /// <summary>
        /// Resumes a match.
        /// </summary>
        public void ResumeMatch()
        {
            paused = false;
        }

        /// <summary>
        /// Calculates the position of a given stone.
        /// </summary>
        /// <param name="stone"></param>
        /// <returns></returns>
        protected virtual SheetPositionInfo CalculatePosition(StonePhysics stone)
        {
            SheetPositionInfo info = SheetPositionInfo.None;
            if (stone.Active)
            {
                ContainmentType type = Utilities.Contains(areaSheet, stone);
                if (type == ContainmentType.Contains)
                {
                    // The flags nest: InPlay is set only with OnSheet, and InHouse or Guard only
                    // with InPlay. A stone touching the house counts as InHouse.
                    info.Value |= SheetPosition.OnSheet;
                    type = Utilities.Contains(areaPlay, stone);
                    if (type == ContainmentType.Contains)
                    {
                        info.Value |= SheetPosition.InPlay;
                        float distance;

                        type = Utilities.Contains(areaHouse, stone, out distance);
                        if (type != ContainmentType.Disjoint)
                        {
                            info.Value |= SheetPosition.InHouse;
                            info.Distance = distance;
                        }
                        // Stone is in guard area
                        else if (stone.Position.Y + StonePhysics.RADIUS < areaHouse.Center.Y)
                        {
                            info.Value |= SheetPosition.Guard;
                            info.Distance = distance;
                        }
                    }
                }
            }

            return info;
        }

        /// <summary>
        /// Occurs when the match speed has been changed.
        /// </summary>
        protected virtual void OnMatchSpeedChanged()
        {
            if (match.Status == MatchStatus.InProgress)
            {
                if (stonePhysics != null)
                {
                    float speed = 1f;
                    if (Speed == MatchSpeed.Slower)
                    {
                        // These factors of 1/3, 1 and 3 keep the same proportions as the per-step
                        // ratios in Update (0.00033, 0.001, 0.003). The two tables must be changed
                        // together.
                        speed = 1f / 3f;
                    }
                    else if (Speed == MatchSpeed.Faster)
                    {
                        speed = 3f;
                    }

                    foreach (StonePhysics physics in stonePhysics)
                    {
                        physics.ApplyMatchSpeed(speed);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the remaining number of shots left over for a given team.
        /// </summary>
        /// <param name="team">Team to retrieve information from.</param>
        /// <returns></returns>
        public virtual int GetShotsRemaining(Team team)
        {
            return match.GetShotsRemaining(team);
        }

        /// <summary>
        /// When overridden in a derived class, shoots the current shot.
        /// </summary>
        /// <param name="shotInfo"></param>
        protected virtual void ShootCurrentShot(ShotInfo shotInfo)
        {
            if (!IsLocal)
            {
                PlayerInfo info = currentShot.Player.Tag as PlayerInfo;
                // Only the machine whose local player shoots sends the Shoot packet. Shots by a
                // network player arrive through ShotInfoReader instead.
                if (info.Type != PlayerType.Network)
                {
                    networkWriter.Output.Write((byte)PacketType.Shoot);
                    networkWriter.Output.Write(shotInfo.Angle);
                    networkWriter.Output.Write(shotInfo.Lefthanded);
                    networkWriter.Output.Write(shotInfo.LinearForce);
                    networkWriter.Output.Write(shotInfo.RotationalForce);
                    networkWriter.Write(SendDataOptions.Reliable);
                }
            }

            currentStone.Shoot(shotInfo);

            if (Shooting != null)
            {
                Shooting(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// When overridden in a derived class, skips the current
        /// shot.
        /// </summary>
        protected virtual void SkipCurrentShot()
        {
            if (IsLocal)
            {
                timerEnabled = false;
                currentShot.Skip();
            }
            else
            {
                PlayerInfo info = currentShot.Player.Tag as PlayerInfo;
                // When the shot belongs to a remote player, the skip waits for that machine's
                // ShotTimerExpire packet. The remote machine owns the timer for its own shots, so
                // the local timer cannot skip the shot on its own.
                if (info.Type == PlayerType.Network)
                {
                    if (ShotTimerExpireReader.HasData)
                    {
                        ShotTimerExpireReader.HasData = false;
                        timerEnabled = false;
                        currentShot.Skip();
                    }
                }
                else
                {
                    networkWriter.Output.Write((byte)PacketType.ShotTimerExpire);
                    networkWriter.Write(SendDataOptions.Reliable);

                    timerEnabled = false;
                    currentShot.Skip();
                }
            }
        }

        /// <summary>
        /// When overridden in a derived class, applies the current
        /// settings this match.
        /// </summary>
        public virtual void ApplySettings()
        {
            // Send packet containing all settings to someone that
            // should be in the session (listeners).
            if (Status == MatchStatus.Ready && !IsLocal && 
                NetworkSession != null && NetworkSession.IsHost)
            {
                networkSettings.Clear();
                FillSettings(networkSettings);

                networkWriter.Output.Write((byte)PacketType.SettingsUpdate);
                networkWriter.Output.Write(networkSettings.Count);
                foreach (MatchSetting key in networkSettings.Keys)
                {
                    networkWriter.Output.Write((int)key);
                    networkWriter.Output.Write(networkSettings[key]);
                }

                networkWriter.Write(SendDataOptions.Reliable);
            }
        }

        /// <summary>
        /// When overridden in a derived class, updates the setting
        /// to a given value.
        /// </summary>
        /// <param name="setting">Setting to update.</param>
        /// <param name="value">Value to update to.</param>
        /// <returns>True if the setting changed; otherwise, false.</returns>
        public virtual bool UpdateSetting(MatchSetting setting, int value)
        {
            bool changed = false;
            switch (setting)
            {
                case MatchSetting.NumberOfEnds:
                    if (value != NumberOfEnds)
                    {
                        NumberOfEnds = value;
                        changed = true;
                    }
                    break;
                case MatchSetting.NumberOfShotsPerTeam:
                    if (value != NumberOfShotsPerTeam)
                    {
                        NumberOfShotsPerTeam = value;
                        changed = true;
                    }
                    break;
                case MatchSetting.ShotTimeout:
                    if (value != ShotTimeout)
                    {
                        ShotTimeout = value;
                        changed = true;
                    }
                    break;
            }

            return changed;
        }

        /// <summary>
        /// When overridden in a derived class, fills a network setting
        /// table with settings.
        /// </summary>
        /// <param name="settings">Settings to fill.</param>
        protected virtual void FillSettings(Dictionary<MatchSetting, int> settings)
        {
            settings[MatchSetting.NumberOfEnds] = NumberOfEnds;
            settings[MatchSetting.NumberOfShotsPerTeam] = NumberOfShotsPerTeam;
            settings[MatchSetting.ShotTimeout] = ShotTimeout;
        }

        protected virtual void CompleteCurrentShot()
        {
            if (IsLocal)
            {
                currentShot.Complete();
            }
            else
            {
                PlayerInfo info = currentShot.Player.Tag as PlayerInfo;
                // The shooter's machine has the final say on stone positions. The other machine
                // waits for the ShotComplete packet, snaps each listed stone to the sent position
                // and rotation, and only then completes the shot.
                if (info.Type == PlayerType.Network)
                {
                    if (ShotCompleteReader.HasData)
                    {
                        ShotCompleteReader.HasData = false;

                        // Read data from reader.
                        foreach (ShotCompletePacketReader.Packet packet in ShotCompleteReader.Data)
                        {
                            // Sequences outside the physics array are skipped so that a bad packet
                            // cannot index past the stones.
                            if (packet.Sequence < 0 || packet.Sequence >= stonePhysics.Length)
                            {
                                continue;
                            }

                            stonePhysics[packet.Sequence].Position = packet.Position;
                            stonePhysics[packet.Sequence].Rotation = packet.Rotation;
                        }

                        currentShot.Complete();
                    }
                }
                else
                {
                    // Host should determine which stones been allow to move
                    // and forward this information to the client.
                    networkWriter.Output.Write((byte)PacketType.ShotComplete);

                    // Write out number of stones.
                    int count = 0;
                    // The stones are counted in a first pass because the count must precede the
                    // entries in the packet. Both passes must use the same test.
                    foreach (StonePhysics stone in stonePhysics)
                    {
                        if (stone.Current || stone.HasCollided)
                        {
                            count++;
                        }
                    }

                    networkWriter.Output.Write(count);
                    foreach (StonePhysics stone in stonePhysics)
                    {
                        if (stone.Current || stone.HasCollided)
                        {
                            networkWriter.Output.Write(stone.Stone.Sequence);
                            networkWriter.Output.Write(stone.Position);
                            networkWriter.Output.Write(stone.Rotation);
                        }
                    }

                    networkWriter.Write(SendDataOptions.Reliable);
                    currentShot.Complete();
                }
            }
        }

        /// <summary>
        /// Locates a team by ID.
        /// </summary>
        /// <param name="id">ID to search for.</param>
        /// <returns>Team with the given ID; otherwise, null.</returns>
        protected virtual Team FindByID(int id)
        {
            Team target = null;
            for (int i = 0; i < match.Teams.Count; i++)
            {
                if (match.Teams[i].ID == id)
                {
                    target = match.Teams[i];
                    break;
                }
            }

            return target;
        }

        /// <summary>
        /// Gets all the players with a given player type.
        /// </summary>
        /// <param name="type">It's okay to cast this to an
        /// integer value.</param>
        /// <returns></returns>
        public int GetPlayerCount(PlayerType type)
        {
            int count = 0;
            foreach (Team team in match.Teams)
            {
                foreach (Player player in team.Players)
                {
                    PlayerInfo info = player.Tag as PlayerInfo;
                    if (info != null && info.Type == type)
                    {
                        count++;
                    }
                }
            }

            return count;
        }

        #region IShotOrderProvider Members

        /// <summary>
        /// The live list is returned rather than a copy, so reordering in match_EndCompleting
        /// changes the order the match sees.
        /// </summary>
        List<Team> IShotOrderProvider.DetermineShootingOrder(End end, List<Team> matchTeams)
        {
            return shootingOrder;
        }

        #endregion

        #region IEqualityComparer<MatchSetting> Members

        bool IEqualityComparer<MatchSetting>.Equals(MatchSetting x, MatchSetting y)
        {
            return x == y;
        }

        int IEqualityComparer<MatchSetting>.GetHashCode(MatchSetting obj)
        {
            return obj.GetHashCode();
        }

        #endregion

        #endregion
    }
}
