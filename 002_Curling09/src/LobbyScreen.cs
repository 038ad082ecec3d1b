/*
 * Runs the pre-match lobby, where teams gather and match settings are chosen before a curling
 * match starts. The constructor records whether the match is local and whether this machine hosts
 * the network session, and those two flags are never reassigned afterwards. LoadContent builds
 * every widget and lays them out: titles, then the settings menu, then the edit and save hints
 * below it, with the team tiles to its right. HandleInput turns button presses into pause, join,
 * settings editing, adding an AI team, starting and removing teams. Update recomputes which button
 * hints show, and Draw renders the tiles and hints. HandleInput, Update and Draw all use widgets
 * that only LoadContent creates, so it must run first.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;

namespace Curling09
{
    internal partial class LobbyScreen : GameScreen
    {
        /// <summary>
        /// Pixel spacing shared by margins, the settings menu's container spacing, the icon inset
        /// inside each team tile and the tile width calculation.
        /// </summary>
        private const int PADDING = 15;
        /// <summary>
        /// Size of one cell in the score-icon sprite sheet. Draw picks a cell by the team colour's
        /// position in the colour list, so every colour needs a cell of this size.
        /// </summary>
        private const int ICON_WIDTH = 43;
        private const int ICON_HEIGHT = 43;

        private SpriteBatch spriteBatch;
        /// <summary>
        /// Its Enabled flag is the "editing settings" mode: while it is set, team navigation,
        /// starting and removal are skipped in HandleInput and the tile highlight and control hints
        /// are hidden in Draw.
        /// </summary>
        private SettingsMenu matchSettings;
        private dadooGames.UI.ImageLabel editSettings;
        private dadooGames.UI.ImageLabel saveSettings;
        /// <summary>
        /// Message lines shown along the bottom of the title-safe area. The pool below supplies the
        /// items and may grow past its initial 10.
        /// </summary>
        private dadooGames.UI.ScrollListBase messages;
        private dadooGames.Pool<TextScrollListItem> messagePool;
        private SpriteFont fontHeading;
        private string titleMatch;
        private Vector2 titleMatchPosition;
        private string titleNetwork;
        private Vector2 titleNetworkPosition;
        /// <summary>
        /// Both flags are set once in the constructor. isHost stays false in a local match or when
        /// there is no session, which leaves settings editing, starting and remote-team removal to
        /// local play or the host only.
        /// </summary>
        private bool isLocal;
        private bool isHost;

        /// <summary>
        /// One option list per match setting. targetScoring exists only for Targets matches,
        /// freeGuardCount only for Traditional and Skins, and allowExtraEnds only for Traditional;
        /// any list not built for the current match type stays null.
        /// </summary>
        private TextSingleSelectList<int> endCount;
        private TextSingleSelectList<int> stoneCount;
        private TextSingleSelectList<TargetMatchScoring> targetScoring;
        private TextSingleSelectList<int> freeGuardCount;
        private TextSingleSelectList<int> allowExtraEnds;
        private TextSingleSelectList<int> shotTimeout;
        /// <summary>
        /// Set at the end of LoadContent. The network-settings handler checks it because that event
        /// is subscribed in the constructor and can arrive before the option lists exist.
        /// </summary>
        private bool hasInitialized;

        private SoundEffect settingsSoundEffect;
        private SoundEffect navigateSoundEffect;
        private SoundEffect changeSettingSoundEffect;
        private SoundEffect joinSoundEffect;

        private Vector2 playerPosition;
        private Point playerSize;
        private Texture2D blank;
        private Texture2D corner;
        private Texture2D icons;
        private Texture2D iconsAssisted;
        private dadooGames.UI.SpriteSheetData iconData;
        /// <summary>
        /// Second-line text for teams created from this screen: the skill level for AI teams and an
        /// empty string for local players. Teams with no entry fall back to network stats in Draw.
        /// </summary>
        private Dictionary<Curling09.Data.Team, string> teamInformation;
        /// <summary>
        /// Index into MatchManager.Teams of the highlighted tile. HandleInput wraps it and Update
        /// clamps it after teams leave.
        /// </summary>
        private int selectedPlayerIndex;
        private dadooGames.UI.ImageLabel localJoin;
        private dadooGames.UI.ImageLabel removePlayer;
        private dadooGames.UI.ImageLabel startGame;
        private dadooGames.UI.ImageLabel playerOption;
        private Rectangle safeArea;
        /// <summary>
        /// Timer handle for the repeating host reminder that more teams are needed. It is cleared
        /// when the screen is removed.
        /// </summary>
        private int waitingInterval;

        public LobbyScreen()
        {
            // Reads the match mode from the shared match manager. The presence shown is AtMenu for
            // local play and WaitingInLobby otherwise. Only network matches listen for settings
            // pushed from elsewhere.
            TransitionOnTime = TimeSpan.FromMilliseconds(250);
            isLocal = ScreenManager.Current.MatchManager.IsLocal;
            if (!isLocal && ScreenManager.Current.NetworkSession != null)
            {
                isHost = ScreenManager.Current.NetworkSession.IsHost;
            }
            ScreenManager.PrimaryPlayer.UpdatePresence(isLocal ? GamerPresenceMode.AtMenu : GamerPresenceMode.WaitingInLobby);
            if (!isLocal)
            {
                ScreenManager.Current.MatchManager.NetworkSettingsChanged += MatchManager_NetworkSettingsChanged;
            }
            teamInformation = new Dictionary<Curling09.Data.Team, string>();
        }

        /// <summary>
        /// Order matters. The title positions are needed to place the settings menu, the menu's
        /// laid-out height places the edit and save hints, and its width places the team tiles, so
        /// each step depends on the ones before it.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = this.ScreenManager.Game.Content;

            spriteBatch = new SpriteBatch(this.ScreenManager.GraphicsDevice);
            blank = content.Load<Texture2D>("blank");
            corner = content.Load<Texture2D>("corner-15x15");
            icons = Game.Content.Load<Texture2D>("HUD/score-icons");
            iconsAssisted = Game.Content.Load<Texture2D>("HUD/score-icons-assisted");
            // Slices the icon texture into 43x43 cells. Draw reuses the same source rectangles on
            // the assisted sheet, so both textures must share this layout.
            iconData = new dadooGames.UI.SpriteSheetData(icons, ICON_WIDTH, ICON_HEIGHT);
            safeArea = this.ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;

            messages = new dadooGames.UI.DownwardsScrollList(5000, 750);
            messages.SpriteBatch = spriteBatch;
            messages.TransitionManager = ScreenManager.TransitionManager;
            messages.TimerManager = ScreenManager.TimerManager;
            messages.Style.Visibility = 1.0f;
            messages.Style.ForeColor = Color.White;
            messages.Style.Font = ScreenManager.DefaultFont;
            // Rows are two pixels taller than the font line spacing. The list is anchored so its
            // row sits on the bottom edge of the safe area; for example, with a safe-area Y of 36,
            // a height of 648 and a row height of 26, Position.Y = 36 + 648 - 26 = 658.
            messages.ItemHeight = messages.Style.Font.LineSpacing + 2;
            messages.Position = new Vector2(safeArea.X, safeArea.Y + safeArea.Height - messages.ItemHeight);
            messagePool = new dadooGames.Pool<TextScrollListItem>(10);
            messagePool.AllowNewInstancesAtCapacity = true;
            // These join and leave handlers are attached only when a session exists, and
            // UnloadContent detaches them under the same check.
            if (ScreenManager.NetworkSession != null)
            {
                ScreenManager.NetworkSession.GamerJoined += NetworkSession_GamerJoined;
                ScreenManager.NetworkSession.GamerLeft += NetworkSession_GamerLeft;
            }

            fontHeading = content.Load<SpriteFont>("Fonts/heading");

            // Stays empty for any match type other than the three listed, and the empty string is
            // also what the network subtitle offset measures in that case.
            titleMatch = string.Empty;
            switch (ScreenManager.MatchManager.MatchType)
            {
                case MatchType.Traditional:
                    titleMatch = Resources.Menu_Main_Traditional;
                    break;
                case MatchType.Skins:
                    titleMatch = Resources.Menu_Main_Skins;
                    break;
                case MatchType.Targets:
                    titleMatch = Resources.Menu_Main_Targets;
                    break;
            }
            titleMatchPosition = new Vector2(safeArea.X, safeArea.Y);

            // Defaults to the local label, which remains for any session type other than
            // SystemLink or PlayerMatch.
            titleNetwork = Resources.Menu_Network_Local;
            if (ScreenManager.NetworkSession != null)
            {
                switch (ScreenManager.NetworkSession.SessionType)
                {
                    case NetworkSessionType.SystemLink:
                        titleNetwork = Resources.Menu_Network_SystemLink;
                        break;
                    case NetworkSessionType.PlayerMatch:
                        titleNetwork = Resources.Menu_Network_Live;
                        break;
                }
            }
            // The subtitle is placed directly under the heading's measured height and pulled up 5
            // pixels to sit close to it.
            titleNetworkPosition = new Vector2(titleMatchPosition.X, titleMatchPosition.Y + fontHeading.MeasureString(titleMatch).Y - 5);

            LoadMatchSettings(content);
            matchSettings.PerformLayout();
            // X is -20 so the menu's background starts off the left edge. LoadMatchSettings adds
            // the safe-area X into the item padding so the labels still land inside the title-safe
            // region. Y starts below the subtitle plus PADDING.
            matchSettings.Position = new Vector2(-20, titleNetworkPosition.Y + PADDING + ScreenManager.DefaultFont.MeasureString(titleNetwork).Y);

            localJoin = new dadooGames.UI.ImageLabel();
            localJoin.SpriteBatch = spriteBatch;
            localJoin.Image = content.Load<Texture2D>("button-start");
            localJoin.Text = Resources.Lobby_Join;
            localJoin.Spacing = 5;
            localJoin.Style.Visibility = 1.0f;
            localJoin.Style.ForeColor = Color.White;
            localJoin.Style.Font = ScreenManager.DefaultFont;
            localJoin.PerformLayout();

            removePlayer = new dadooGames.UI.ImageLabel();
            removePlayer.SpriteBatch = spriteBatch;
            removePlayer.Image = content.Load<Texture2D>("button-B");
            removePlayer.Text = Resources.Lobby_Boot;
            removePlayer.Spacing = 5;
            // Start, remove and the X-button option begin hidden, and Update sets their visibility
            // every frame. The join hint is always visible but is drawn only when a local seat is
            // free.
            removePlayer.Style.Visibility = 0.0f;
            removePlayer.Style.ForeColor = Color.White;
            removePlayer.Style.Font = ScreenManager.DefaultFont;
            removePlayer.Style.Margin = new Vector4(0, 0, PADDING, 0);
            removePlayer.PerformLayout();

            startGame = new dadooGames.UI.ImageLabel();
            startGame.SpriteBatch = spriteBatch;
            startGame.Image = content.Load<Texture2D>("button-A");
            startGame.Text = Resources.Lobby_Start;
            startGame.Spacing = 5;
            startGame.Style.Visibility = 0.0f;
            startGame.Style.ForeColor = Color.White;
            startGame.Style.Font = ScreenManager.DefaultFont;
            startGame.PerformLayout();

            playerOption = new dadooGames.UI.ImageLabel();
            playerOption.SpriteBatch = spriteBatch;
            playerOption.Image = content.Load<Texture2D>("button-X");
            // The label differs by mode, but Update hides this hint whenever the match is not
            // local.
            playerOption.Text = isLocal ? Resources.Lobby_Add : Resources.Lobby_Profile;
            playerOption.Spacing = 5;
            playerOption.Style.Visibility = 0.0f;
            playerOption.Style.ForeColor = Color.White;
            playerOption.Style.Font = ScreenManager.DefaultFont;
            playerOption.Style.Margin = new Vector4(0, 0, PADDING, 0);
            playerOption.PerformLayout();

            editSettings = new dadooGames.UI.ImageLabel();
            editSettings.SpriteBatch = spriteBatch;
            editSettings.Image = content.Load<Texture2D>("button-Y");
            editSettings.Text = Resources.Lobby_EditSettings;
            editSettings.Spacing = 5;
            editSettings.SpriteBatch = spriteBatch;
            editSettings.Style.Visibility = 1.0f;
            editSettings.Style.ForeColor = Color.White;
            editSettings.Style.Font = ScreenManager.DefaultFont;
            editSettings.Style.Margin = new Vector4(0, 0, PADDING, 0);
            editSettings.PerformLayout();
            // The edit and save hints share one spot 10 pixels below the settings menu's content
            // plus its vertical margins. HandleInput swaps their visibility so only one shows at a
            // time.
            editSettings.Position = new Vector2(safeArea.X, matchSettings.Position.Y + matchSettings.ContentHeight + matchSettings.Style.Margin.Y + matchSettings.Style.Margin.W + 10);

            saveSettings = new dadooGames.UI.ImageLabel();
            saveSettings.SpriteBatch = spriteBatch;
            saveSettings.Image = content.Load<Texture2D>("button-B");
            saveSettings.Text = Resources.Lobby_SaveSettings;
            saveSettings.Spacing = 5;
            saveSettings.SpriteBatch = spriteBatch;
            saveSettings.Style.ForeColor = Color.White;
            saveSettings.Style.Font = ScreenManager.DefaultFont;
            saveSettings.Style.Margin = new Vector4(0, 0, PADDING, 0);
            saveSettings.PerformLayout();
            saveSettings.Position = new Vector2(safeArea.X, matchSettings.Position.Y + matchSettings.ContentHeight + matchSettings.Style.Margin.Y + matchSettings.Style.Margin.W + 10);

            settingsSoundEffect = content.Load<SoundEffect>("Sounds/Menu/activate");
            navigateSoundEffect = content.Load<SoundEffect>("Sounds/Menu/navigate");
            changeSettingSoundEffect = content.Load<SoundEffect>("Sounds/Menu/option");
            joinSoundEffect = content.Load<SoundEffect>("Sounds/joined");

            // Team tiles start 30 pixels right of the settings menu's styled width, level with its
            // top.
            playerPosition = new Vector2(matchSettings.Position.X + matchSettings.Style.Width.GetValueOrDefault() + 30, matchSettings.Position.Y);
            // Each tile runs to PADDING past the right edge of the viewport; for example, with a
            // 1280-wide viewport and a tile X of 700, the width is 1280 + 15 - 700 = 595, reaching
            // 1295. The tile height is 60.
            playerSize = new Point(ScreenManager.GraphicsDevice.Viewport.Width + PADDING - (int)playerPosition.X, 60);

            hasInitialized = true;
        }

        /// <summary>
        /// Only a networked host gets the reminder. It is posted once now, then every 15000 ms
        /// while the screen is visible and fewer than two teams have joined. The interval is
        /// cleared through the Removing event.
        /// </summary>
        protected override void OnVisible()
        {
            if (!ScreenManager.MatchManager.IsLocal && ScreenManager.MatchManager.NetworkSession != null && ScreenManager.MatchManager.NetworkSession.IsHost)
            {
                AddMessage(Resources.Lobby_RequireAdditionalTeams);
                var waitingCallback = new System.EventHandler((sender, args) =>
                {
                    if (State == ScreenState.Visible && this.ScreenManager.MatchManager != null && this.ScreenManager.MatchManager.Teams.Count < 2)
                    {
                        AddMessage(Resources.Lobby_RequireAdditionalTeams);
                    }
                });
                var cleanupCallback = new System.EventHandler((sender, args) =>
                {
                    this.ScreenManager.TimerManager.ClearInterval(waitingInterval);
                });
                waitingInterval = this.ScreenManager.TimerManager.SetInterval(15000, waitingCallback);
                Removing += cleanupCallback;
            }
            base.OnVisible();
        }

        public override void HandleInput(GameTime gameTime, InputManager input)
        {
            dadooGames.UI.IMenuInputManager menuInput = input;

            // If they press pause, either resume or add a new player to the game.
            PlayerIndex controllingPlayer;
            // Passing null checks every controller. The out value reports which pad pressed pause.
            if (input.IsPause(null, out controllingPlayer))
            {
                // may be an active player or a new one
                bool isPrimaryPlayer = (controllingPlayer == this.ScreenManager.PrimaryPlayer.PlayerIndex) || HasLocalPlayerJoined(controllingPlayer, out _);
                if (isPrimaryPlayer)
                {
                    PauseScreen pauseScreen = new PauseScreen();
                    this.ScreenManager.AddScreen(pauseScreen, controllingPlayer);
                }
                else if (this.ScreenManager.MatchManager.IsLocal && this.ScreenManager.MatchManager.Teams.Count < CurlingGame.MAX_TEAMS)
                {
                    Curling09.Data.Team playerTeam = CreatePlayerTeam(controllingPlayer);
                    if (playerTeam != null)
                    {
                        this.ScreenManager.MatchManager.AddTeam(playerTeam);
                    }
                }
            }

            // The mode is captured before the Y/B toggle below. When B closes the editor, this
            // frame still counts as editing, so the same B press cannot also remove the
            // highlighted team further down.
            bool editingSettings = matchSettings.Enabled;

            if (isLocal || isHost)
            {
                if (!editingSettings && input.IsY(ControllingPlayer, out _))
                {
                    matchSettings.SetEnabled(true);
                    editSettings.Style.Visibility = 0.0f;
                    saveSettings.Style.Visibility = 1.0f;
                    if (settingsSoundEffect != null)
                    {
                        settingsSoundEffect.Play();
                    }
                }
                else if (editingSettings && input.IsB(ControllingPlayer, out _))
                {
                    matchSettings.SetEnabled(false);
                    editSettings.Style.Visibility = 1.0f;
                    saveSettings.Style.Visibility = 0.0f;
                    UpdateMatchSettings();
                }
            }

            if (!editingSettings)
            {
                // Add a new skip team option if the local game mode and the number of skips is < 4
                if (isLocal && input.IsX(ControllingPlayer, out controllingPlayer))
                {
                    if (this.ScreenManager.MatchManager.Teams.Count < CurlingGame.MAX_TEAMS)
                    {
                        if (settingsSoundEffect != null)
                        {
                            settingsSoundEffect.Play();
                        }
                        SkillLevelScreen skillLevelScreen = new SkillLevelScreen();
                        skillLevelScreen.SkillLevelSelected += skillLevelScreen_SkillLevelSelected;
                        this.ScreenManager.AddScreen(skillLevelScreen, controllingPlayer);
                    }
                }

                // Start the game if you've got both
                if (this.ScreenManager.MatchManager.Teams.Count > 1)
                {
                    if ((isLocal || isHost) && input.IsA(ControllingPlayer, out controllingPlayer))
                    {
                        // force the start with this player
                        this.ScreenManager.RequestStart(controllingPlayer);
                    }
                }

                // If they're navigating then selection can change
                int teamCount = this.ScreenManager.MatchManager.Teams.Count;
                if (menuInput.IsDown(ControllingPlayer) && teamCount > 1)
                {
                    // Down wraps to the top; for example, with 3 teams, index 2 + 1 becomes 0.
                    // Navigation does nothing with fewer than two teams.
                    selectedPlayerIndex = (selectedPlayerIndex + 1) % teamCount;

                    if (navigateSoundEffect != null)
                    {
                        navigateSoundEffect.Play();
                    }
                }
                if (menuInput.IsUp(ControllingPlayer) && teamCount > 1)
                {
                    // Up wraps from the first tile to the last.
                    if (selectedPlayerIndex == 0)
                        selectedPlayerIndex = teamCount - 1;
                    else
                        selectedPlayerIndex--;

                    if (navigateSoundEffect != null)
                    {
                        navigateSoundEffect.Play();
                    }
                }

                // If they hit B then they want to remove the skip
                if (input.IsB(ControllingPlayer, out controllingPlayer) && selectedPlayerIndex >= 0 && selectedPlayerIndex < teamCount)
                {
                    Curling09.Data.Team team = this.ScreenManager.MatchManager.Teams[selectedPlayerIndex];
                    PlayerInfo skipInfo = team.GetSkipInfo();
                    switch (skipInfo.Type)
                    {
                        case PlayerType.Local:
                            controllingPlayer = ((LocalPlayerInfo)skipInfo).PlayerIndex;

                            if (controllingPlayer == this.ScreenManager.PrimaryPlayer.PlayerIndex)
                            {
                                break;
                            }
                            else
                            {
                                this.ScreenManager.MatchManager.RemoveLocalTeam(controllingPlayer);
                            }
                            break;
                        case PlayerType.AI:
                            this.ScreenManager.MatchManager.RemoveComputerTeam(team);
                            break;
                        case PlayerType.Network:
                            this.ScreenManager.MatchManager.RemoveNetworkTeam(team);
                            break;
                    }
                }
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (!otherScreenHasFocus)
            {
                // The settings menu reads input only while no other screen has focus, such as a
                // pause or skill-level screen on top.
                matchSettings.Update(gameTime);
            }
            // Messages keep scrolling and expiring even while another screen covers the lobby.
            messages.Update(gameTime);

            int teamCount = this.ScreenManager.MatchManager.Teams.Count;
            // Pulls the selection back after teams leave; for example, index 2 with the team count
            // dropping from 3 to 2 becomes 1.
            if (selectedPlayerIndex >= teamCount - 1)
                selectedPlayerIndex = teamCount - 1;

            // Visibility for things related to the network
            if (teamCount > 1 && (isLocal || isHost))
            {
                startGame.Style.Visibility = 1.0f;
            }
            else
            {
                startGame.Style.Visibility = 0.0f;
            }

            // Decides whether the remove hint shows for the highlighted tile. Local skips are
            // removable unless they belong to this screen's controlling player, network skips only
            // when this machine is host, and AI skips always.
            PlayerInfo currentSkipInfo = Curling09.Extensions.GetSkipInfo(this.ScreenManager.MatchManager.Teams[selectedPlayerIndex]);
            bool isRemovable = true;
            if (currentSkipInfo.Type == PlayerType.Local)
            {
                LocalPlayerInfo localPlayerInfo = ((LocalPlayerInfo)currentSkipInfo);
                isRemovable = !(localPlayerInfo.PlayerIndex == ControllingPlayer.GetValueOrDefault());
            }
            else if (currentSkipInfo.Type == PlayerType.Network)
            {
                isRemovable = isHost;
            }
            removePlayer.Style.Visibility = isRemovable ? 1.0f : 0.0f;

            // The add-team hint shows only in local play with a free seat.
            if (isLocal)
            {
                if (teamCount < CurlingGame.MAX_TEAMS)
                {
                    playerOption.Style.Visibility = 1.0f;
                }
                else
                {
                    playerOption.Style.Visibility = 0.0f;
                }
            }
            else
            {
                playerOption.Style.Visibility = 0.0f;
            }
        }

        /// <summary>
        /// Pooled items may carry state from earlier use, so direction, visibility, font and colour
        /// are reset before the text is set. New lines scroll upward.
        /// </summary>
        public void AddMessage(string text)
        {
            TextScrollListItem message = messagePool.Instance;
            message.ScrollDirection = dadooGames.UI.Direction.Up;
            message.Style.Visibility = 1.0f;
            message.Style.Font = messages.Style.Font;
            message.Style.ForeColor = messages.Style.ForeColor;
            message.Text = text;
            messages.AddItem(message);
        }

        /// <summary>
        /// Detaches the session handlers so a live session stops calling into this screen once its
        /// content is gone, then releases the sprite batch.
        /// </summary>
        public override void UnloadContent()
        {
            if (ScreenManager.NetworkSession != null)
            {
                ScreenManager.NetworkSession.GamerJoined -= NetworkSession_GamerJoined;
                ScreenManager.NetworkSession.GamerLeft -= NetworkSession_GamerLeft;
            }
            spriteBatch.Dispose();
        }

        public override void Draw(GameTime gameTime)
        {
            Game.GraphicsDevice.Clear(Color.Black);

            // Immediate mode draws each call in order, so the tile rectangles sit under the icons
            // and text drawn after them.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);

            spriteBatch.DrawString(fontHeading, titleMatch, titleMatchPosition, Color.White);
            spriteBatch.DrawString(ScreenManager.DefaultFont, titleNetwork, titleNetworkPosition, Color.LightGray);

            // Draw skips
            Rectangle skipRectangle = new Rectangle();
            // Rounds the tile origin up to whole pixels.
            skipRectangle.X = (int)System.Math.Ceiling(playerPosition.X);
            skipRectangle.Y = (int)System.Math.Ceiling(playerPosition.Y);
            skipRectangle.Width = playerSize.X;
            skipRectangle.Height = playerSize.Y;
            Vector2 position = new Vector2();
            // Tiles stack 60 pixels tall with 10-pixel gaps, so tile i sits at playerPosition.Y +
            // 70 * i.
            for (int i = 0; i < ScreenManager.MatchManager.Teams.Count; i++)
            {
                Curling09.Data.Team team = ScreenManager.MatchManager.Teams[i];
                PlayerInfo playerInfo = team.GetSkipInfo();
                string lineTwo = null;
                bool isInfoDisplayed = false;

                // We'll display the AI difficulty if that's enabled
                if (teamInformation.TryGetValue(team, out lineTwo))
                {
                    isInfoDisplayed = !string.IsNullOrEmpty(lineTwo);
                }
                else if (playerInfo.Type == PlayerType.Network)
                {
                    lineTwo = ((NetworkPlayerInfo)playerInfo).Stats;
                    isInfoDisplayed = !string.IsNullOrEmpty(lineTwo);
                }

                Color tileColor = new Color(0.3f, 0.3f, 0.3f);
                bool isSelected;
                // The highlight is suppressed while settings are being edited, so it is clear
                // which control the input drives.
                if (i == this.selectedPlayerIndex && !matchSettings.Enabled)
                {
                    tileColor = dadooGames.UI.DrawingHelper.Blue;
                    isSelected = true;
                }
                else
                {
                    isSelected = false;
                }

                dadooGames.UI.DrawingHelper.DrawRectangle(skipRectangle, tileColor, corner, blank, spriteBatch);

                // Icon
                position.X = skipRectangle.X + PADDING;
                position.Y = skipRectangle.Y + 10;
                // The icon cell is the index of the team colour in TEAM_COLORS.
                Rectangle sourceRectangle = iconData[CurlingGame.TEAM_COLORS.IndexOf(team.Color)];
                if (this.ScreenManager.VisualAssistance)
                {
                    spriteBatch.Draw(iconsAssisted, position, sourceRectangle, Color.White);
                }
                else
                {
                    spriteBatch.Draw(icons, position, sourceRectangle, Color.White);
                }
                position.X += ICON_WIDTH + 5;
                // With a second line, the name moves up 5; without one, it moves down 5 to centre
                // a single line. This puts the name 5 or 15 pixels below the icon top.
                position.Y += isInfoDisplayed ? -5 : 5;

                spriteBatch.DrawString(this.ScreenManager.DefaultFont, team.GetSkipName(), position, Color.White);
                if (isInfoDisplayed)
                {
                    position.Y += this.ScreenManager.DefaultFont.LineSpacing;
                    // The second line is darkened on the blue selected tile and lightened on grey
                    // tiles to keep contrast.
                    spriteBatch.DrawString(this.ScreenManager.DefaultFont, lineTwo, position, isSelected ? new Color(0.2f, 0.2f, 0.2f) : new Color(0.7f, 0.7f, 0.7f));
                }

                skipRectangle.Y += playerSize.Y + 10;
            }

            // skipRectangle.Y now points just past the last tile, so the join hint lines up
            // right-aligned in the next free slot.
            if (isLocal && this.ScreenManager.MatchManager.Teams.Count < CurlingGame.MAX_TEAMS)
            {
                localJoin.Position = new Vector2(safeArea.Right - localJoin.Style.Width.GetValueOrDefault(), skipRectangle.Y);
                localJoin.Draw(gameTime);
            }

            matchSettings.Draw(gameTime);
            // Both hints are drawn, and their visibility, toggled in HandleInput, decides which
            // one actually shows.
            if (isLocal || isHost)
            {
                editSettings.Draw(gameTime);
                saveSettings.Draw(gameTime);
            }
            messages.Draw(gameTime);

            if (!matchSettings.Enabled)
            {
                // Hints fill from the right edge of the safe area leftward (start, then the X
                // option, then remove), each shifting X by its own width. The shared baseline
                // comes from the start hint's height.
                Vector2 controlPosition = new Vector2(safeArea.Right, safeArea.Bottom - startGame.Style.Height.GetValueOrDefault());
                if (startGame.Style.Visibility > 0.0f)
                {
                    controlPosition.X -= startGame.Style.Width.GetValueOrDefault();
                    startGame.Position = controlPosition;
                    startGame.Draw(gameTime);
                }
                if (playerOption.Style.Visibility > 0.0f)
                {
                    controlPosition.X -= playerOption.Style.Width.GetValueOrDefault();
                    playerOption.Position = controlPosition;
                    playerOption.Draw(gameTime);
                }
                if (removePlayer.Style.Visibility > 0.0f)
                {
                    controlPosition.X -= removePlayer.Style.Width.GetValueOrDefault();
                    removePlayer.Position = controlPosition;
                    removePlayer.Draw(gameTime);
                }
            }

            spriteBatch.End();

            // If the game is transitioning on or off, fade it out to black.
            if (TransitionPosition > 0)
            {
                this.ScreenManager.DrawTransition(TransitionPosition);
            }
        }
    }
}
