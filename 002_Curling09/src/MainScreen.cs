/*
 * Runs the title screen: a Start prompt beside the title, then a chain of three menus (main, game
 * type, network) that leads to tutorial, practice, AI or networked matches. LoadContent builds
 * every texture, menu, label and sound once. HandleInput refreshes which items are available,
 * updates only the first enabled menu, and handles the X purchase, Y stats and B back buttons.
 * Navigation works by flipping Enabled, Controller and Style.Visibility on the menus, while
 * ControllingPlayer records the pad that pressed Start until the player backs out to the prompt.
 * Game-type handlers install a match manager that the network-menu handlers then fill with teams
 * before starting play or opening lobby, session or skill screens.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using dadooGames;
using dadooGames.UI;

using Curling09.Data;
using Curling09.AI;
using Curling09.Net;

namespace Curling09
{
    class MainScreen : GameScreen
    {
        #region Graphics
        /// <summary>
        /// Loaded from the "blank" asset and stretched over fullScreen in Draw, tinted with
        /// skyColor, so it serves as a solid fill rather than a picture.
        /// </summary>
        Texture2D empty;
        Texture2D snow;
        Texture2D trees;
        Texture2D title;
        Texture2D trial;
        /// <summary>
        /// The two ray textures spin at different speeds behind the scene; halo is stretched over
        /// the whole screen at 20% alpha on top of them.
        /// </summary>
        Texture2D raysSmall;
        Texture2D halo;
        Texture2D raysLarge;

        /// <summary>
        /// White tints whose alpha of 32, 16 and 8 out of 255 keeps the snow and ray layers faint
        /// (about 13%, 6% and 3% opacity).
        /// </summary>
        Color skyColor;
        Color opaque32;
        Color opaque16;
        Color opaque8;

        /// <summary>
        /// Has origin (0,0) and the viewport's width and height, set once in LoadContent; a later
        /// viewport size change is not picked up.
        /// </summary>
        Rectangle fullScreen;

        SpriteBatch spriteBatch;

        /// <summary>
        /// Texture centres are used as draw origins so each layer rotates and scales around its
        /// middle while being placed at screenCenter.
        /// </summary>
        Vector2 treeCenter;
        Vector2 snowCenter;
        Vector2 raysSmallCenter;
        Vector2 raysLargeCenter;
        Vector2 screenCenter;

        /// <summary>
        /// Bottom-left corner anchor of the title inside the title-safe area, also used as the
        /// reference point for placing the start menu.
        /// </summary>
        Vector2 titlePosition;

        /// <summary>
        /// Radians added to in every Draw call, so the spin speed follows the frame rate rather
        /// than elapsed time.
        /// </summary>
        float raysSmallRotation;
        float raysLargeRotation;
        #endregion

        #region Menus

        /// <summary>
        /// Four menus form a chain: start leads to main, main to game type, game type to network.
        /// At most one of them is meant to be enabled at a time, and HandleInput and the B handler
        /// test them in that same order.
        /// </summary>
        StartMenu startMenu;
        MainMenu mainMenu;
        MainMenu gameTypeMenu;
        MainMenu networkMenu;

        /// <summary>
        /// Items kept as fields so UpdateMenuItems and the purchase handler can switch their
        /// Enabled flags after the menus are built.
        /// </summary>
        MenuItem networkSystemLinkItem;
        MenuItem networkLiveItem;
        MenuItem traditionalItem;
        MenuItem skinsItem;
        MenuItem targetItem;
        MenuItem practiceItem;
        #endregion

        /// <summary>
        /// Shows the selected item's description beneath whichever menu is active;
        /// menu_SelectionChanged rewrites its text and moves it vertically.
        /// </summary>
        MultilineLabel description;

        /// <summary>
        /// Guards LoadContent so a repeat call does not build a second set of menus and subscribe
        /// its handlers again.
        /// </summary>
        bool hasInitialized = false;

        /// <summary>
        /// Button hints along the bottom of the safe area. Purchase and stats share one slot, and
        /// every path that shows the hints makes exactly one of those two visible: purchase in
        /// trial mode, stats otherwise.
        /// </summary>
        ImageLabel labelSelect;
        ImageLabel labelCancel;
        ImageLabel labelPurchase;
        ImageLabel labelStats;

        /// <summary>
        /// Configured and initialized in LoadContent; Draw calls it between the background batch
        /// and the foreground batch.
        /// </summary>
        BloomComponent bloomComponent;

        #region Sound
        SoundEffect menuNavigation;
        SoundEffect menuActivated;
        SoundEffect menuActivationFailed;
        #endregion

        /// <summary>
        /// Subscribes to GamePurchased here, not in LoadContent, so the subscription is made once
        /// per screen object; the handler uses labels and menus that LoadContent creates.
        /// </summary>
        public MainScreen()
        {
            // The transition-on time is 250 ms.
            this.TransitionOnTime = TimeSpan.FromMilliseconds(250);
            this.GuideNotificationPosition = NotificationPosition.TopLeft;

            ScreenManager.GamePurchased += ScreenManager_GamePurchased;
        }

        public override void LoadContent()
        {
            // A second call would rebuild every menu and re-attach handlers, doubling sounds and
            // callbacks, so later calls return at once.
            if (hasInitialized) return;
            hasInitialized = true;

            // Threshold 0.4 makes only brighter pixels feed the glow, and a bloom saturation of
            // 2.0 against a base saturation of 1.0 makes the glow more colourful than the base
            // image.
            bloomComponent = new BloomComponent(Game);
            bloomComponent.Settings.Threshold = 0.4f;
            bloomComponent.Settings.BlurAmount = 6f;
            bloomComponent.Settings.BloomIntensity = 0.5f;
            bloomComponent.Settings.BaseIntensity = 1.0f;
            bloomComponent.Settings.BloomSaturation = 2.0f;
            bloomComponent.Settings.BaseSaturation = 1.0f;
            bloomComponent.Initialize();

            ContentManager content = ScreenManager.Game.Content;

            // Layout uses the title-safe area so the title, menus and hints stay inside the region
            // the display is expected to show.
            Rectangle titleSafeArea = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;
            spriteBatch = new SpriteBatch(ScreenManager.GraphicsDevice);

            skyColor = DrawingHelper.Blue;
            opaque32 = new Color(255, 255, 255, 32);
            opaque16 = new Color(255, 255, 255, 16);
            opaque8 = new Color(255, 255, 255, 8);

            empty = content.Load<Texture2D>("blank");
            snow = content.Load<Texture2D>(@"Main/snow");
            trees = content.Load<Texture2D>(@"Main/trees");
            title = content.Load<Texture2D>(@"Main/title");
            trial = content.Load<Texture2D>(@"Main/title-trial");
            raysSmall = content.Load<Texture2D>(@"Main/rays-small");
            raysLarge = content.Load<Texture2D>(@"Main/rays-large");
            halo = content.Load<Texture2D>(@"Main/halo");

            fullScreen = new Rectangle();
            fullScreen.Width = ScreenManager.GraphicsDevice.Viewport.Width;
            fullScreen.Height = ScreenManager.GraphicsDevice.Viewport.Height;

            // Integer division halves the viewport size before the value becomes a float, so an
            // odd width such as 1281 gives a centre X of 640, not 640.5.
            screenCenter = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2, ScreenManager.GraphicsDevice.Viewport.Height / 2);
            snowCenter = new Vector2(snow.Width / 2, snow.Height / 2);
            treeCenter = new Vector2(trees.Width / 2, trees.Height / 2);
            raysSmallCenter = new Vector2(raysSmall.Width / 2, raysSmall.Height / 2);
            raysLargeCenter = new Vector2(raysLarge.Width / 2, raysLarge.Height / 2);

            float margin = 0;

            // With margin 0, the title's left edge sits at the safe area's left edge and its
            // bottom at the safe area's bottom, using the title height multiplied by
            // CurlingGame.Scale.
            titlePosition = new Vector2(
                margin + titleSafeArea.X,
                titleSafeArea.Y + titleSafeArea.Height - (title.Height * CurlingGame.Scale) - margin);

            // The start menu must be built and laid out before the gap sum below, which needs its
            // width.
            LoadStartMenu(content);

            // This starts as the horizontal space to the right of the title. Subtracting the start
            // menu's width and halving it gives the gap that centres the menu in what is left.
            // Example: a safe width of 1152, a title 600 wide and a menu 200 wide give (1152 - 600
            // - 200) / 2 = 176, wherever the safe area starts.
            float menuGap =
                titleSafeArea.Width -
                (margin * 2) -
                (title.Width * CurlingGame.Scale);

            // PerformLayout returns the menu's unscaled size; multiplying by Scale puts it in the
            // same units as the scaled title width used above.
            Vector2 menuSize = startMenu.PerformLayout() * CurlingGame.Scale;
            menuGap -= menuSize.X;
            menuGap += margin;
            menuGap /= 2;

            // Places the menu just past the title's right edge plus the centring gap, and 35
            // pixels below the title's top.
            startMenu.Position = new Vector2(
                titlePosition.X + (title.Width * CurlingGame.Scale) + menuGap,
                titlePosition.Y + 35);

            LoadMainMenu(content);

            // Main menu X is the screen centre and its Y is 50 pixels below the safe area's top.
            mainMenu.Position = new Vector2(screenCenter.X, titleSafeArea.Y + 50);

            LoadGameTypeMenu(content);

            // Offsetting by the difference in content height lines up the bottoms of the two
            // menus. Example: a main menu 300 high at Y 86 and a game-type menu 240 high gives Y
            // 146, so both end at 386 and the description below stays put.
            gameTypeMenu.Position = new Vector2(screenCenter.X, mainMenu.Position.Y + (mainMenu.ContentHeight - gameTypeMenu.ContentHeight));

            LoadNetworkMenu(content);

            // Same bottom alignment as the game-type menu, against the main menu's height.
            networkMenu.Position = new Vector2(screenCenter.X, mainMenu.Position.Y + (mainMenu.ContentHeight - networkMenu.ContentHeight));

            description = new MultilineLabel();
            description.Font = content.Load<SpriteFont>(@"Fonts/information");
            // Starts at the main menu's left margin plus 5; the Y of 0 is a placeholder that
            // menu_SelectionChanged replaces whenever a selection changes.
            description.Position = new Vector2(
                mainMenu.Position.X + mainMenu.Style.Margin.X + 5,
                0);
            // Width reaches from the description's left edge to the right edge of the safe area,
            // so the text wraps within it.
            description.Dimensions = new Vector2(
                titleSafeArea.X + titleSafeArea.Width - description.Position.X - margin,
                0);

            labelSelect = new ImageLabel();
            labelSelect.SpriteBatch = spriteBatch;
            labelSelect.Text = Resources.Menu_Select;
            labelSelect.Image = content.Load<Texture2D>(@"button-A");
            labelSelect.Spacing = 5;
            labelSelect.Style.Font = content.Load<SpriteFont>(@"Fonts/information");
            labelSelect.Style.ForeColor = Color.White;
            labelSelect.Style.Margin = new Vector4(0, 0, 15, 0);
            // PerformLayout must run before the next lines read Style.Height and Style.Width;
            // without it the GetValueOrDefault calls would yield 0 and the hints would overlap.
            labelSelect.PerformLayout();
            // Bottom-aligned in the safe area: its Y is the safe bottom minus the label's own
            // laid-out height.
            labelSelect.Position = new Vector2(
                description.Position.X,
                titleSafeArea.Y +
                titleSafeArea.Height -
                margin -
                labelSelect.Style.Height.GetValueOrDefault());

            labelCancel = new ImageLabel();
            labelCancel.SpriteBatch = spriteBatch;
            labelCancel.Text = Resources.Menu_Cancel;
            labelCancel.Image = content.Load<Texture2D>(@"button-B");
            labelCancel.Spacing = 5;
            labelCancel.Style.Font = content.Load<SpriteFont>(@"Fonts/information");
            labelCancel.Style.ForeColor = Color.White;
            labelCancel.Style.Margin = new Vector4(0, 0, 15, 0);
            labelCancel.PerformLayout();
            // Each hint starts where the previous one ends, using the previous label's width after
            // layout. The right margin of 15 set in each style is assumed to be part of that
            // width.
            labelCancel.Position = new Vector2(
                labelSelect.Position.X + labelSelect.Style.Width.GetValueOrDefault(),
                labelSelect.Position.Y);
                            
            labelPurchase = new ImageLabel();
            labelPurchase.SpriteBatch = spriteBatch;
            labelPurchase.Text = Resources.Menu_Purchase;
            labelPurchase.Image = content.Load<Texture2D>(@"button-X");
            labelPurchase.Spacing = 5;
            labelPurchase.Style.Font = content.Load<SpriteFont>(@"Fonts/information");
            labelPurchase.Style.ForeColor = Color.White;
            labelPurchase.Style.Margin = new Vector4(0, 0, 15, 0);
            labelPurchase.Position = new Vector2(
                labelCancel.Position.X + labelCancel.Style.Width.GetValueOrDefault(),
                labelCancel.Position.Y);

            labelStats = new ImageLabel();
            labelStats.SpriteBatch = spriteBatch;
            labelStats.Text = Resources.Menu_Stats;
            labelStats.Image = content.Load<Texture2D>(@"button-Y");
            labelStats.Spacing = 5;
            labelStats.Style.Font = content.Load<SpriteFont>(@"Fonts/information");
            labelStats.Style.ForeColor = Color.White;
            labelStats.Style.Margin = new Vector4(0, 0, 15, 0);
            // Stats takes the purchase hint's exact position; the visibility rules keep only one
            // of the two on screen.
            labelStats.Position = labelPurchase.Position;

            menuNavigation = content.Load<SoundEffect>(@"Sounds/Menu/navigate");
            menuActivated = content.Load<SoundEffect>(@"Sounds/Menu/activate");
            menuActivationFailed = content.Load<SoundEffect>(@"Sounds/Menu/activate-fail");
        }

        /// <summary>
        /// Plays the intro song the first time the screen appears; on later appearances it fades
        /// out whatever song is playing, passing 2000f to FadeOutSong.
        /// </summary>
        protected override void OnVisible()
        {
            base.OnVisible();

            if (!ScreenManager.AudioManager.HasPlayedInitialIntro)
            {
                ScreenManager.AudioManager.PlayIntro();
            }
            else
            {
                ScreenManager.AudioManager.FadeOutSong(2000f);
            }
        }

        internal override void OnRemoving()
        {
            base.OnRemoving();
        }

        /// <summary>
        /// Called each frame. Item availability is refreshed first so trial or sign-in changes
        /// apply before any menu reads its items. Only one menu updates: the start menu if enabled,
        /// otherwise the first enabled menu in main, game type, network order.
        /// </summary>
        public override void HandleInput(GameTime gameTime, InputManager input)
        {
            UpdateMenuItems();

            labelSelect.Update(gameTime);
            labelCancel.Update(gameTime);
            labelPurchase.Update(gameTime);
            labelStats.Update(gameTime);

            if (startMenu.Enabled)
            {
                startMenu.Update(gameTime);
            }
            else
            {
                if (mainMenu.Enabled)
                {
                    mainMenu.Update(gameTime);
                }
                else if (gameTypeMenu.Enabled)
                {
                    gameTypeMenu.Update(gameTime);
                }
                else if (networkMenu.Enabled)
                {
                    networkMenu.Update(gameTime);
                }
            }

            // Shared out variable that receives the pad index reported by each button check below.
            PlayerIndex player;

            // The purchase hint's visibility doubles as the switch for the X button, so purchase
            // input is only live while the hint shows.
            if (labelPurchase.Style.Visibility > 0)
            {
                // Passing null accepts X from any pad, not just ControllingPlayer; the pad that
                // pressed it is the one passed to the marketplace.
                if (input.IsX(null, out player))
                {
                    // When that pad cannot buy content, an alert screen is opened instead of the
                    // marketplace.
                    bool canPurchaseContent = Utility.CanPurchaseContent(player);
                    if (canPurchaseContent)
                    {
                        Guide.ShowMarketplace(player);
                    }
                    else
                    {
                        menuActivated.Play();

                        AlertScreen alert = new AlertScreen(Resources.CannotPurchaseError);
                        ScreenManager.AddScreen(alert, null);
                    }
                }
            }

            if (labelStats.Style.Visibility > 0)
            {
                // Unlike purchase, stats listens only to ControllingPlayer, and the stats screen
                // is added for the pad that pressed Y.
                if (input.IsY(ControllingPlayer, out player))
                {
                    menuActivated.Play();

                    StatsScreen statsScreen = new StatsScreen();
                    ScreenManager.AddScreen(statsScreen, player);
                }
            }

            // B steps back one level: network to game type, game type to main, main to the Start
            // prompt. Only the first enabled menu is handled, so one press moves exactly one
            // level.
            if (input.IsB(ControllingPlayer, out player))
            {
                // The menu being left is disabled, released from its controller, hidden and has
                // its selection cleared. The parent is enabled for ControllingPlayer and its
                // activation cleared. Its description is then re-shown and moved beneath it.
                if (networkMenu.Enabled)
                {
                    networkMenu.Enabled = false;
                    networkMenu.Controller = null;
                    networkMenu.Style.Visibility = 0;
                    networkMenu.ClearSelection();

                    gameTypeMenu.Enabled = true;
                    gameTypeMenu.Controller = ControllingPlayer;
                    gameTypeMenu.Style.Visibility = 1;
                    gameTypeMenu.ClearActivation();

                    menu_SelectionChanged(gameTypeMenu, gameTypeMenu.SelectedItem);
                }
                else if (gameTypeMenu.Enabled)
                {
                    gameTypeMenu.Enabled = false;
                    gameTypeMenu.Controller = null;
                    gameTypeMenu.Style.Visibility = 0;
                    gameTypeMenu.ClearSelection();

                    mainMenu.Enabled = true;
                    mainMenu.Controller = ControllingPlayer;
                    mainMenu.Style.Visibility = 1;
                    mainMenu.ClearActivation();

                    menu_SelectionChanged(mainMenu, mainMenu.SelectedItem);
                }
                else if (mainMenu.Enabled)
                {
                    // Leaving the main menu returns to the shared Start prompt: the start menu
                    // gets no controller so any pad can press Start, ControllingPlayer is cleared,
                    // and all four hints and the description are hidden.
                    mainMenu.Enabled = false;
                    mainMenu.Controller = null;
                    mainMenu.Style.Visibility = 0;
                    mainMenu.ClearSelection();

                    startMenu.Enabled = true;
                    startMenu.Controller = null;
                    startMenu.Style.Visibility = 1;
                    startMenu.ClearActivation();

                    description.Text = null;

                    this.ControllingPlayer = null;

                    labelSelect.Style.Visibility = 0;
                    labelCancel.Style.Visibility = 0;
                    labelPurchase.Style.Visibility = 0;
                    labelStats.Style.Visibility = 0;
                }
            }
        }

        /// <summary>
        /// Draws in two sprite batches with the bloom call between them, so the sky, rays and halo
        /// go before the bloom step and the trees, title, menus and hints after it. Both batches
        /// use immediate sorting and non-premultiplied blending, so layers are drawn in call order
        /// with straight alpha.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            spriteBatch.Draw(empty, fullScreen, skyColor);
            // Both ray layers rotate around their centres at screenCenter and are scaled 2.5
            // times.
            spriteBatch.Draw(raysLarge, screenCenter, null, opaque16, raysLargeRotation, raysLargeCenter, 2.5f, SpriteEffects.None, 0);
            spriteBatch.Draw(raysSmall, screenCenter, null, opaque8, raysSmallRotation, raysSmallCenter, 2.5f, SpriteEffects.None, 0);
            spriteBatch.Draw(halo, fullScreen, Color.White.WithAlpha(0.2f));
            spriteBatch.End();

            bloomComponent.Draw(gameTime);

            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            spriteBatch.Draw(trees, screenCenter, null, Color.White, 0, treeCenter, 1, SpriteEffects.None, 0);
            spriteBatch.Draw(snow, screenCenter, null, opaque32, 0, snowCenter, 1, SpriteEffects.None, 0);

            // The trial title image replaces the normal title while the game runs in trial mode;
            // both are drawn at scale 1 from titlePosition.
            if (Guide.IsTrialMode)
            {
                spriteBatch.Draw(trial, titlePosition, null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            }
            else
            {
                spriteBatch.Draw(title, titlePosition, null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            }

            // Every menu's Draw is called each frame whatever its state; the navigation code sets
            // each menu's Style.Visibility to 0 or 1.
            startMenu.Draw(gameTime);
            mainMenu.Draw(gameTime);
            gameTypeMenu.Draw(gameTime);
            networkMenu.Draw(gameTime);
            description.Draw(spriteBatch);

            labelSelect.Draw(gameTime);
            labelCancel.Draw(gameTime);
            labelPurchase.Draw(gameTime);
            labelStats.Draw(gameTime);

            spriteBatch.End();

            // Advances the spin per frame: at 60 frames per second the large rays turn about 0.09
            // rad per second and the small rays about 0.24, so the two layers drift against each
            // other.
            raysLargeRotation += 0.0015f;
            raysSmallRotation += 0.0040f;

            // TransitionPosition is 0 when fully on screen; any higher value means a transition is
            // in progress, so the overlay is drawn over everything else.
            if (TransitionPosition > 0)
            {
                ScreenManager.DrawTransition(TransitionPosition);
            }
        }

        /// <summary>
        /// Brings the screen back to a fresh menu state: transition restarted from 1 and state
        /// Showing. If a primary player exists, their presence is set to "at menu" and they become
        /// the controlling player when none is set. With a controller, it goes straight to the main
        /// menu; otherwise it shows the Start prompt.
        /// </summary>
        internal void Reset()
        {
            this.TransitionPosition = 1;
            this.State = ScreenState.Showing;

            if (ScreenManager.PrimaryPlayer != null)
                ScreenManager.PrimaryPlayer.UpdatePresence(GamerPresenceMode.AtMenu);

            if (ControllingPlayer == null && ScreenManager.PrimaryPlayer != null)
            {
                ControllingPlayer = ScreenManager.PrimaryPlayer.PlayerIndex;
            }

            // Every menu loses its selection first, so whichever branch runs, no stale highlight
            // survives from the last visit.
            startMenu.ClearSelection();
            mainMenu.ClearSelection();
            gameTypeMenu.ClearSelection();
            networkMenu.ClearSelection();

            if (ControllingPlayer != null)
            {
                startMenu.Enabled = false;
                startMenu.Style.Visibility = 0;

                mainMenu.Enabled = true;
                mainMenu.Style.Visibility = 1;

                // Refreshes the description for the main menu's current item and moves it beneath
                // that menu.
                menu_SelectionChanged(mainMenu, mainMenu.SelectedItem);

                // Value is safe to read here because this branch runs only when ControllingPlayer
                // is set.
                mainMenu.Controller = ControllingPlayer.Value;

                labelSelect.Style.Visibility = 1;
                labelCancel.Style.Visibility = 1;
                // Trial mode shows the purchase hint and hides stats; a full game does the
                // reverse.
                labelPurchase.Style.Visibility = (Guide.IsTrialMode ? 1 : 0);
                labelStats.Style.Visibility = (Guide.IsTrialMode ? 0 : 1);
            }
            else
            {
                startMenu.Enabled = true;
                startMenu.Style.Visibility = 1;
                startMenu.Controller = null;

                description.Text = null;

                mainMenu.Enabled = false;
                mainMenu.Style.Visibility = 0;

                labelSelect.Style.Visibility = 0;
                labelCancel.Style.Visibility = 0;
                labelPurchase.Style.Visibility = 0;
                labelStats.Style.Visibility = 0;
            }

            // The game-type and network menus are always closed on reset, whichever branch ran.
            gameTypeMenu.Enabled = false;
            gameTypeMenu.Style.Visibility = 0;

            networkMenu.Enabled = false;
            networkMenu.Style.Visibility = 0;
        }

        /// <summary>
        /// The start menu holds a single "press Start" item. Its custom input manager makes
        /// activation come from the Start button, and its Activated handler decides whether sign-in
        /// is needed before the main menu appears.
        /// </summary>
        void LoadStartMenu(ContentManager content)
        {
            startMenu = new StartMenu();
            startMenu.Content = content;
            startMenu.SpriteBatch = spriteBatch;
            // Wraps the shared input manager so that up and down behave normally but only Start
            // activates the item.
            startMenu.InputManager = new StartMenuInputManager(this.ScreenManager.InputManager);
            startMenu.Enabled = true;
            startMenu.Style.Visibility = 1;
            startMenu.Activated += startMenu_Activated;

            // Normal and selected items share one font and colour, so the lone item looks the same
            // whether or not it is selected.
            startMenu.ItemStyle.Font =
                startMenu.SelectedItemStyle.Font =
                content.Load<SpriteFont>(@"Fonts/menu-item");
            startMenu.ItemStyle.ForeColor =
                startMenu.SelectedItemStyle.ForeColor =
                Color.White;

            MenuItem start = new MenuItem();
            start.Value = Resources.Menu_Start_PressStart;
            startMenu.AddItem(start);

            // Initialize and PerformLayout run after items are added; LoadContent then reads the
            // laid-out size to place this menu.
            startMenu.Initialize();
            startMenu.PerformLayout();
        }

        /// <summary>
        /// Builds the main menu with five items, each with its own Activated handler. All three
        /// list menus share the same sound and description handlers, and this one's selected item
        /// is green.
        /// </summary>
        void LoadMainMenu(ContentManager content)
        {
            mainMenu = new MainMenu();
            mainMenu.Content = content;
            mainMenu.SpriteBatch = spriteBatch;
            mainMenu.InputManager = this.ScreenManager.InputManager;
            mainMenu.Style.Width = 700;
            mainMenu.Style.Padding = new Vector4(10);
            // The X and Y margins (20 and 10 here) also feed description placement in LoadContent
            // and menu_SelectionChanged.
            mainMenu.Style.Margin = new Vector4(20, 10, 20, 10);
            mainMenu.SelectionChanged += menu_SelectionChanged;
            mainMenu.Navigation += menu_Navigation;
            mainMenu.Activated += menu_Activated;
            mainMenu.ActivationFailed += menu_ActivationFailed;

            mainMenu.ItemStyle.Font = content.Load<SpriteFont>(@"Fonts/menu-item");
            mainMenu.ItemStyle.ForeColor = Color.White;
            mainMenu.ItemStyle.Margin = new Vector4(0, 0, 0, 5);
            mainMenu.ItemStyle.Padding = new Vector4(5);

            mainMenu.SelectedItemStyle.Font = content.Load<SpriteFont>(@"Fonts/menu-item");
            mainMenu.SelectedItemStyle.ForeColor = DrawingHelper.Green;
            // The -20 left margin combined with 15 left padding shifts the selected item's box
            // left while indenting its text, which makes the selection stand out.
            mainMenu.SelectedItemStyle.Margin = new Vector4(-20, 0, 0, 5);
            mainMenu.SelectedItemStyle.Padding = new Vector4(15, 5, 5, 5);

            MenuItem matchPlay = new MenuItem();
            matchPlay.Value = Resources.Menu_Main_MatchPlay;
            matchPlay.Description = Resources.Menu_Main_MatchPlayDescription;
            matchPlay.Activated += mainMenu_MatchPlay;
            mainMenu.AddItem(matchPlay);

            MenuItem tutorial = new MenuItem();
            tutorial.Value = Resources.Menu_Main_Tutorial;
            tutorial.Description = Resources.Menu_Main_TutorialDescription;
            tutorial.Activated += mainMenu_Tutorial;
            mainMenu.AddItem(tutorial);

            MenuItem options = new MenuItem();
            options.Value = Resources.Menu_Main_Options;
            options.Description = Resources.Menu_Main_OptionsDescription;
            options.Activated += mainMenu_Options;
            mainMenu.AddItem(options);

            MenuItem controls = new MenuItem();
            controls.Value = Resources.Menu_Main_Controls;
            controls.Description = Resources.Menu_Main_ControlsDescription;
            controls.Activated += mainMenu_Controls;
            mainMenu.AddItem(controls);

            MenuItem exit = new MenuItem();
            exit.Value = Resources.Menu_Main_Exit;
            exit.Description = Resources.Menu_Main_ExitDescription;
            exit.Activated += mainMenu_Exit;
            mainMenu.AddItem(exit);

            mainMenu.Initialize();
            mainMenu.PerformLayout();
        }

        /// <summary>
        /// Same layout as the main menu with orange selection. The skins, targets and practice
        /// items start disabled in trial mode, and UpdateMenuItems keeps re-applying that rule.
        /// </summary>
        void LoadGameTypeMenu(ContentManager content)
        {
            gameTypeMenu = new MainMenu();
            gameTypeMenu.Content = content;
            gameTypeMenu.SpriteBatch = spriteBatch;
            gameTypeMenu.InputManager = this.ScreenManager.InputManager;
            gameTypeMenu.Style.Width = 700;
            gameTypeMenu.Style.Padding = new Vector4(10);
            gameTypeMenu.Style.Margin = new Vector4(20, 10, 20, 10);
            gameTypeMenu.SelectionChanged += menu_SelectionChanged;
            gameTypeMenu.Navigation += menu_Navigation;
            gameTypeMenu.Activated += menu_Activated;
            gameTypeMenu.ActivationFailed += menu_ActivationFailed;

            gameTypeMenu.ItemStyle.Font = content.Load<SpriteFont>(@"Fonts/menu-item");
            gameTypeMenu.ItemStyle.ForeColor = Color.White;
            gameTypeMenu.ItemStyle.Margin = new Vector4(0, 0, 0, 5);
            gameTypeMenu.ItemStyle.Padding = new Vector4(5);

            gameTypeMenu.SelectedItemStyle.Font = content.Load<SpriteFont>(@"Fonts/menu-item");
            gameTypeMenu.SelectedItemStyle.ForeColor = DrawingHelper.Orange;
            gameTypeMenu.SelectedItemStyle.Margin = new Vector4(-20, 0, 0, 5);
            gameTypeMenu.SelectedItemStyle.Padding = new Vector4(15, 5, 5, 5);

            // Each item's handler installs its own match manager and then moves on; traditional,
            // skins and targets open the network menu, while practice starts at once.
            traditionalItem = new MenuItem();
            traditionalItem.Value = Resources.Menu_Main_Traditional;
            traditionalItem.Description = Resources.Menu_Main_TraditionalDescription;
            traditionalItem.Activated += gameTypeMenu_Traditional;
            gameTypeMenu.AddItem(traditionalItem);

            skinsItem = new MenuItem();
            skinsItem.Enabled = !Guide.IsTrialMode;
            skinsItem.Value = Resources.Menu_Main_Skins;
            skinsItem.Description = Resources.Menu_Main_SkinsDescription;
            skinsItem.Activated += gameTypeMenu_Skins;
            gameTypeMenu.AddItem(skinsItem);

            targetItem = new MenuItem();
            targetItem.Enabled = !Guide.IsTrialMode;
            targetItem.Value = Resources.Menu_Main_Targets;
            targetItem.Description = Resources.Menu_Main_TargetsDescription;
            targetItem.Activated += gameTypeMenu_Targets;
            gameTypeMenu.AddItem(targetItem);

            practiceItem = new MenuItem();
            practiceItem.Enabled = !Guide.IsTrialMode;
            practiceItem.Value = Resources.Menu_Main_Practice;
            practiceItem.Description = Resources.Menu_Main_PracticeDescription;
            practiceItem.Activated += gameTypeMenu_Practice;
            gameTypeMenu.AddItem(practiceItem);

            gameTypeMenu.Initialize();
            gameTypeMenu.PerformLayout();
        }

        /// <summary>
        /// Same layout with blue selection. The live and system link items are kept in fields
        /// because UpdateMenuItems turns them on or off according to the primary player.
        /// </summary>
        void LoadNetworkMenu(ContentManager content)
        {
            networkMenu = new MainMenu();
            networkMenu.Content = content;
            networkMenu.SpriteBatch = spriteBatch;
            networkMenu.InputManager = this.ScreenManager.InputManager;
            networkMenu.Style.Width = 700;
            networkMenu.Style.Padding = new Vector4(10);
            networkMenu.Style.Margin = new Vector4(20, 10, 20, 10);
            networkMenu.SelectionChanged += menu_SelectionChanged;
            networkMenu.Navigation += menu_Navigation;
            networkMenu.Activated += menu_Activated;
            networkMenu.ActivationFailed += menu_ActivationFailed;

            networkMenu.ItemStyle.Font = content.Load<SpriteFont>(@"Fonts/menu-item");
            networkMenu.ItemStyle.ForeColor = Color.White;
            networkMenu.ItemStyle.Margin = new Vector4(0, 0, 0, 5);
            networkMenu.ItemStyle.Padding = new Vector4(5);

            networkMenu.SelectedItemStyle.Font = content.Load<SpriteFont>(@"Fonts/menu-item");
            networkMenu.SelectedItemStyle.ForeColor = DrawingHelper.Blue;
            networkMenu.SelectedItemStyle.Margin = new Vector4(-20, 0, 0, 5);
            networkMenu.SelectedItemStyle.Padding = new Vector4(15, 5, 5, 5);

            MenuItem quickStart = new MenuItem();
            quickStart.Value = Resources.Menu_Network_Quick;
            quickStart.Description = Resources.Menu_Network_QuickDescription;
            quickStart.Activated += networkMenu_QuickStart;
            networkMenu.AddItem(quickStart);

            MenuItem local = new MenuItem();
            local.Value = Resources.Menu_Network_Local;
            local.Description = Resources.Menu_Network_LocalDescription;
            local.Activated += networkMenu_Local;
            networkMenu.AddItem(local);

            networkLiveItem = new MenuItem();
            networkLiveItem.Value = Resources.Menu_Network_Live;
            networkLiveItem.Description = Resources.Menu_Network_LiveDescription;
            networkLiveItem.Activated += networkMenu_Live;
            networkMenu.AddItem(networkLiveItem);

            networkSystemLinkItem = new MenuItem();
            networkSystemLinkItem.Value = Resources.Menu_Network_SystemLink;
            networkSystemLinkItem.Description = Resources.Menu_Network_SystemLinkDescription;
            networkSystemLinkItem.Activated += networkMenu_SystemLink;
            networkMenu.AddItem(networkSystemLinkItem);

            networkMenu.Initialize();
            networkMenu.PerformLayout();
        }

        /// <summary>
        /// Shared by all three list menus: these three handlers only play the matching sound.
        /// </summary>
        void menu_Activated(MenuBase<string> src, MenuItem<string> item)
        {
            menuActivated.Play();
        }

        void menu_ActivationFailed(MenuBase<string> src, MenuItem<string> item)
        {
            menuActivationFailed.Play();
        }

        void menu_Navigation(object src, EventArgs e)
        {
            menuNavigation.Play();
        }

        /// <summary>
        /// Shared by all three list menus and also called by hand after each menu switch. It sets
        /// the description text and moves it just below the active menu.
        /// </summary>
        void menu_SelectionChanged(MenuBase<string> src, MenuItem<string> item)
        {
            // The menus are built and initialized before description exists, so a selection event
            // arriving during that setup must be ignored.
            if (description == null) { return; }

            description.ForeColor = Color.LightGray;

            // A disabled item keeps its description with a reason appended: "unavailable in trial"
            // in trial mode, otherwise the permission message.
            if (item.Enabled)
            {
                description.Text = item.Description;
            }
            else
            {
                if (!Guide.IsTrialMode)
                {
                    description.Text = item.Description + Resources.Space + Resources.Menu_UnavailableDueToPermission;
                }
                else
                {
                    description.Text = item.Description + Resources.Space + Resources.Menu_UnavailableInTrial;
                }
            }
            
            Vector2 position = description.Position;
            // Y is the menu's top plus its content height plus its Margin.Y and Margin.W. Example:
            // Y 86, content 300 and margins 10 and 10 give 406.
            position.Y = src.Position.Y + src.ContentHeight + src.Style.Margin.Y + src.Style.Margin.W;
            description.Position = position;
        }

        /// <summary>
        /// Runs when Start is pressed on the prompt. The pressing pad becomes ControllingPlayer
        /// and, unless it already matches, a new primary player for it, taking the signed-in gamer
        /// on that pad if there is one. With no gamer a sign-in screen opens; otherwise the main
        /// menu opens straight away.
        /// </summary>
        void startMenu_Activated(MenuBase<string> src, MenuItem<string> item)
        {
            ControllingPlayer = startMenu.Controller;
            // Activation is cleared right away so the prompt can be activated again if the player
            // later backs out to it.
            startMenu.ClearActivation();

            PrimaryPlayer primaryPlayer = ScreenManager.PrimaryPlayer;
            // An existing primary player is kept only when it belongs to the same pad; otherwise
            // it is replaced, losing any gamer attached to it.
            if (primaryPlayer == null || primaryPlayer.PlayerIndex != ControllingPlayer.Value)
            {
                primaryPlayer = new PrimaryPlayer();
                primaryPlayer.PlayerIndex = ControllingPlayer.Value;

                SignedInGamer signedInGamer = Gamer.SignedInGamers[ControllingPlayer.Value];
                if (signedInGamer != null)
                {
                    primaryPlayer.Gamer = signedInGamer;
                }

                ScreenManager.PrimaryPlayer = primaryPlayer;
            }

            if (primaryPlayer.Gamer == null)
            {
                ProfileSignInScreen signIn = new ProfileSignInScreen(false);
                signIn.SignedIn += startMenu_ActivatedComplete;
                signIn.Cancelled += startMenu_ActivatedCancelled;
                ScreenManager.AddScreen(signIn, ControllingPlayer);
            }
            else
            {
                Start();

                // The activation sound plays only on this direct path; after sign-in, Start is
                // called without it.
                menuActivated.Play();
            }
        }

        /// <summary>
        /// Switches from the Start prompt to the main menu driven by the pad that pressed Start,
        /// then shows the hints with the purchase or stats rule used in Reset.
        /// </summary>
        void Start()
        {
            startMenu.Enabled = false;
            startMenu.Style.Visibility = 0;

            mainMenu.Controller = startMenu.Controller;
            mainMenu.Enabled = true;
            mainMenu.Style.Visibility = 1;

            menu_SelectionChanged(mainMenu, mainMenu.SelectedItem);

            labelSelect.Style.Visibility = 1;
            labelCancel.Style.Visibility = 1;
            labelPurchase.Style.Visibility = (Guide.IsTrialMode ? 1 : 0);
            labelStats.Style.Visibility = (Guide.IsTrialMode ? 0 : 1);
        }

        /// <summary>
        /// Stores the gamer, which may be null when the player chose to go on without a profile,
        /// and updates presence to "at menu".
        /// </summary>
        void HandleSignIn(SignedInGamer gamer)
        {
            ScreenManager.PrimaryPlayer.Gamer = gamer;
            ScreenManager.PrimaryPlayer.UpdatePresence(GamerPresenceMode.AtMenu);
        }

        /// <summary>
        /// Runs every input frame and after a purchase, so item availability follows trial status
        /// and the primary player's profile. Does nothing before a primary player exists, which
        /// means before Start is first pressed.
        /// </summary>
        void UpdateMenuItems()
        {
            if (ScreenManager.PrimaryPlayer == null) { return; }

            targetItem.Enabled = !Guide.IsTrialMode;
            skinsItem.Enabled = !Guide.IsTrialMode;
            practiceItem.Enabled = !Guide.IsTrialMode;

            // A primary player marked IsDefault gets neither network option. Otherwise system link
            // is open and live also needs a full game and a live-enabled profile.
            if (ScreenManager.PrimaryPlayer.IsDefault)
            {
                networkSystemLinkItem.Enabled = false;
                networkLiveItem.Enabled = false;
            }
            else
            {
                networkSystemLinkItem.Enabled = true;
                networkLiveItem.Enabled = (!Guide.IsTrialMode) && ScreenManager.PrimaryPlayer.IsLiveEnabled;
            }
        }

        /// <summary>
        /// Called by the sign-in screen once a profile is chosen; the profile is stored and the
        /// main menu opens.
        /// </summary>
        void startMenu_ActivatedComplete(object src, EventArgs e)
        {
            SignedInGamer profile = (src as ProfileSignInScreen).Profile;
            HandleSignIn(profile);
            Start();
        }

        /// <summary>
        /// Warns that play continues without a profile. Choosing to cancel opens the sign-in screen
        /// again with these same two handlers, so the loop repeats until the player signs in or
        /// accepts. Accepting stores a null gamer and opens the main menu.
        /// </summary>
        void startMenu_ActivatedCancelled(object src, EventArgs e)
        {
            string message = (Guide.IsTrialMode ? Resources.Main_NoProfileWarningTrial : Resources.Main_NoProfileWarning);

            ConfirmScreen confirm = new ConfirmScreen(message);
            confirm.AcceptText = Resources.NoProfile_Accept;
            confirm.CancelText = Resources.NoProfile_Cancel;
            confirm.Cancelled += (object s, EventArgs g) =>
            {
                ProfileSignInScreen signIn = new ProfileSignInScreen(false);
                signIn.SignedIn += startMenu_ActivatedComplete;
                signIn.Cancelled += startMenu_ActivatedCancelled;
                ScreenManager.AddScreen(signIn, ControllingPlayer);
            };
            confirm.Accepted += (object s, EventArgs g) =>
            {
                HandleSignIn(null);
                Start();
            };

            ScreenManager.AddScreen(confirm, ControllingPlayer);
        }

        /// <summary>
        /// Moves from the main menu to the game-type menu for the same controller, then refreshes
        /// the description for the new menu's selection.
        /// </summary>
        void mainMenu_MatchPlay(object src, EventArgs e)
        {
            mainMenu.ClearActivation();

            mainMenu.Enabled = false;
            mainMenu.Style.Visibility = 0;

            gameTypeMenu.Enabled = true;
            gameTypeMenu.Style.Visibility = 1;
            gameTypeMenu.Controller = ControllingPlayer;

            menu_SelectionChanged(gameTypeMenu, gameTypeMenu.SelectedItem);
        }

        /// <summary>
        /// Installs a traditional match using the player's last settings, falling back to 10 ends,
        /// 8 shots per team, a free guard count of 4 and extra ends allowed. Teams are added later
        /// by the network-menu handlers.
        /// </summary>
        void gameTypeMenu_Traditional(object sender, EventArgs e)
        {
            MatchSettings settings = ScreenManager.PrimaryPlayer.LastMatchSettings;

            TraditionalMatchManager manager = new TraditionalMatchManager(Game);
            manager.Initialize();
            manager.NumberOfEnds = settings.NumberOfEnds ?? 10;
            manager.NumberOfShotsPerTeam = settings.NumberOfShotsPerTeam ?? 8;
            manager.FreeGuardRuleCount = settings.FreeGuardRuleCount ?? 4;
            manager.AllowExtraEnds = settings.AllowExtraEnds ?? true;

            ScreenManager.ApplyMatchManager(manager);

            gameTypeMenu.ClearActivation();

            gameTypeMenu.Enabled = false;
            gameTypeMenu.Style.Visibility = 0;

            networkMenu.Enabled = true;
            networkMenu.Style.Visibility = 1;
            networkMenu.Controller = ControllingPlayer;

            menu_SelectionChanged(networkMenu, networkMenu.SelectedItem);
        }

        /// <summary>
        /// Same defaults as traditional except that extra ends are set to true no matter what the
        /// saved settings hold.
        /// </summary>
        void gameTypeMenu_Skins(object sender, EventArgs e)
        {
            MatchSettings settings = ScreenManager.PrimaryPlayer.LastMatchSettings;

            SkinsMatchManager manager = new SkinsMatchManager(Game);
            manager.Initialize();
            manager.NumberOfEnds = settings.NumberOfEnds ?? 10;
            manager.NumberOfShotsPerTeam = settings.NumberOfShotsPerTeam ?? 8;
            manager.FreeGuardRuleCount = settings.FreeGuardRuleCount ?? 4;
            manager.AllowExtraEnds = true;

            ScreenManager.ApplyMatchManager(manager);

            gameTypeMenu.ClearActivation();

            gameTypeMenu.Enabled = false;
            gameTypeMenu.Style.Visibility = 0;

            networkMenu.Enabled = true;
            networkMenu.Style.Visibility = 1;
            networkMenu.Controller = ControllingPlayer;

            menu_SelectionChanged(networkMenu, networkMenu.SelectedItem);
        }

        /// <summary>
        /// Target matches use fixed values: 5 ends, one shot per team and closest scoring.
        /// </summary>
        void gameTypeMenu_Targets(object src, EventArgs e)
        {
            MatchSettings settings = ScreenManager.PrimaryPlayer.LastMatchSettings;

            TargetMatchManager manager = new TargetMatchManager(Game);
            manager.Initialize();
            manager.NumberOfEnds = 5;
            manager.NumberOfShotsPerTeam = 1;
            manager.Scoring = TargetMatchScoring.Closest;

            ScreenManager.ApplyMatchManager(manager);

            gameTypeMenu.ClearActivation();

            gameTypeMenu.Enabled = false;
            gameTypeMenu.Style.Visibility = 0;

            networkMenu.Enabled = true;
            networkMenu.Style.Visibility = 1;
            networkMenu.Controller = ControllingPlayer;

            menu_SelectionChanged(networkMenu, networkMenu.SelectedItem);
        }

        /// <summary>
        /// Starts at once with no further menu: one end of 10 shots, with both teams belonging to
        /// the controlling player's pad. The match manager must be applied first because the team
        /// colours come from it.
        /// </summary>
        void mainMenu_Tutorial(object src, EventArgs e)
        {
            mainMenu.ClearActivation();

            TutorialMatchManager manager = new TutorialMatchManager(Game);
            manager.Initialize();
            manager.NumberOfEnds = 1;
            manager.NumberOfShotsPerTeam = 10;
            ScreenManager.ApplyMatchManager(manager);
            ScreenManager.MatchManager.AddTeam(CreatePlayerTeam(ControllingPlayer.Value, ScreenManager.MatchManager.NewTeamColor()));
            ScreenManager.MatchManager.AddTeam(CreatePlayerTeam(ControllingPlayer.Value, ScreenManager.MatchManager.NewTeamColor()));
            ScreenManager.RequestStart(ControllingPlayer);
        }

        /// <summary>
        /// Same setup as the tutorial, using a practice match manager started from the game-type
        /// menu.
        /// </summary>
        void gameTypeMenu_Practice(object src, EventArgs e)
        {
            gameTypeMenu.ClearActivation();

            PracticeMatchManager manager = new PracticeMatchManager(Game);
            manager.Initialize();
            manager.NumberOfEnds = 1;
            manager.NumberOfShotsPerTeam = 10;
            ScreenManager.ApplyMatchManager(manager);
            ScreenManager.MatchManager.AddTeam(CreatePlayerTeam(ControllingPlayer.Value, ScreenManager.MatchManager.NewTeamColor()));
            ScreenManager.MatchManager.AddTeam(CreatePlayerTeam(ControllingPlayer.Value, ScreenManager.MatchManager.NewTeamColor()));
            ScreenManager.RequestStart(ControllingPlayer);
        }

        /// <summary>
        /// Opens the options screen over this one for the controlling player and clears activation
        /// so the item can be chosen again on return.
        /// </summary>
        void mainMenu_Options(object src, EventArgs e)
        {
            mainMenu.ClearActivation();

            OptionsScreen options = new OptionsScreen();
            Curling09.ScreenManager.Current.AddScreen(options, ControllingPlayer);
        }

        void mainMenu_Controls(object src, EventArgs e)
        {
            mainMenu.ClearActivation();

            ControlsScreen controls = new ControlsScreen();
            Curling09.ScreenManager.Current.AddScreen(controls, ControllingPlayer);
        }

        /// <summary>
        /// Exit asks for confirmation first; only accepting reaches Game.Exit, and cancelling
        /// leaves the menu as it was.
        /// </summary>
        void mainMenu_Exit(object src, EventArgs e)
        {
            mainMenu.ClearActivation();

            ConfirmScreen confirm = new ConfirmScreen(Resources.Menu_Main_ExitConfirm);
            confirm.Accepted += mainMenu_ExitConfirm;
            confirm.AcceptText = Resources.Yes;
            confirm.CancelText = Resources.No;

            ScreenManager.AddScreen(confirm, ControllingPlayer);
        }

        void mainMenu_ExitConfirm(object src, EventArgs e)
        {
            Game.Exit();
        }

        /// <summary>
        /// Quick start plays against the computer. It first asks for a skill level, and the rest
        /// happens in the selection handler. The title is set to an empty string.
        /// </summary>
        void networkMenu_QuickStart(object src, EventArgs e)
        {
            SkillLevelScreen skillLevel = new SkillLevelScreen();
            skillLevel.Title = String.Empty;
            skillLevel.SkillLevelSelected += skillLevelScreen_SkillLevelSelected;
            ScreenManager.AddScreen(skillLevel, ControllingPlayer);

            networkMenu.ClearActivation();
        }

        /// <summary>
        /// Adds the player's team, then one AI team fitted to the installed match type. Traditional
        /// and skins shorten the match to 4 ends and use the traditional agent. Targets keep their
        /// ends and use the target agent. Other match types get no AI team, but the start request
        /// is still made.
        /// </summary>
        void skillLevelScreen_SkillLevelSelected(object sender, EventArgs e)
        {
            Curling09.AI.SkillLevel skillLevel = (sender as SkillLevelScreen).SkillLevel;

            Curling09.Data.Team team = CreatePlayerTeam(ControllingPlayer.Value, ScreenManager.MatchManager.NewTeamColor());
            ScreenManager.MatchManager.AddTeam(team);

            switch (ScreenManager.MatchManager.MatchType)
            {
                case MatchType.Traditional:
                    {
                        TraditionalMatchManager manager = ScreenManager.MatchManager as TraditionalMatchManager;
                        manager.NumberOfEnds = 4;

                        // The team variable is reused: the player's team has already been added
                        // above, so this new object becomes the AI team.
                        team = new Team(manager.NewTeamColor());
                        Curling09.Data.Player player = new Player(team, manager.NextAIPlayerName());
                        TraditionalCurlingAgent agent = new TraditionalCurlingAgent(manager, new TestCurlingDecision());
                        agent.Team = team;
                        agent.PlayStyle = PlayStyle.Balanced;
                        agent.SkillLevel = skillLevel;

                        // The agent is attached through the player's Tag, which marks this player
                        // as AI-controlled, the same way CreatePlayerTeam tags local players.
                        player.Tag = new AIPlayerInfo(agent);
                        team.AddPlayer(player);

                        manager.AddTeam(team);
                    }
                    break;
                case MatchType.Skins:
                    {
                        SkinsMatchManager manager = ScreenManager.MatchManager as SkinsMatchManager;
                        manager.NumberOfEnds = 4;

                        team = new Team(manager.NewTeamColor());
                        Curling09.Data.Player player = new Player(team, manager.NextAIPlayerName());
                        TraditionalCurlingAgent agent = new TraditionalCurlingAgent(manager, new TestCurlingDecision());
                        agent.Team = team;
                        agent.PlayStyle = PlayStyle.Balanced;
                        agent.SkillLevel = skillLevel;

                        player.Tag = new AIPlayerInfo(agent);
                        team.AddPlayer(player);

                        manager.AddTeam(team);
                    }
                    break;
                case MatchType.Targets:
                    {
                        TargetMatchManager manager = ScreenManager.MatchManager as TargetMatchManager;

                        team = new Team(manager.NewTeamColor());
                        Curling09.Data.Player player = new Player(team, manager.NextAIPlayerName());
                        TargetCurlingAgent agent = new TargetCurlingAgent(manager);
                        agent.Team = team;
                        agent.PlayStyle = PlayStyle.Balanced;
                        agent.SkillLevel = skillLevel;

                        player.Tag = new AIPlayerInfo(agent);
                        team.AddPlayer(player);

                        manager.AddTeam(team);
                    }
                    break;
            }

            ScreenManager.RequestStart(ControllingPlayer);
        }

        /// <summary>
        /// Local play adds the controlling player's team to the match installed from the game-type
        /// menu, then loads the lobby through the loading screen.
        /// </summary>
        void networkMenu_Local(object src, EventArgs e)
        {
            networkMenu.ClearActivation();

            Curling09.Data.Team team = CreatePlayerTeam(ControllingPlayer.Value, ScreenManager.MatchManager.NewTeamColor());
            ScreenManager.MatchManager.AddTeam(team);

            LobbyScreen lobby = new LobbyScreen();
            LoadingScreen.Load(true, ControllingPlayer, lobby);
        }

        /// <summary>
        /// System link and live share one flow: a screen that can find or create a session, using
        /// the same search and creation properties. Only the session type differs.
        /// </summary>
        void networkMenu_SystemLink(object src, EventArgs e)
        {
            networkMenu.ClearActivation();

            CreateOrFindSessionScreen findOrCreate = new CreateOrFindSessionScreen(NetworkAction.Find | NetworkAction.Create);
            findOrCreate.SessionType = NetworkSessionType.SystemLink;
            findOrCreate.FindSessionProperties = FindSessionProperties;
            findOrCreate.CreateSessionProperties = CreateSessionProperties;
            ScreenManager.AddScreen(findOrCreate, ControllingPlayer);
        }

        void networkMenu_Live(object src, EventArgs e)
        {
            networkMenu.ClearActivation();

            var settings = ScreenManager.PrimaryPlayer.LastMatchSettings;
            // Only the live path sets a shot timeout, taken from the last settings with a fallback
            // of 60.
            ScreenManager.MatchManager.ShotTimeout = settings.ShotTimeout ?? 60;

            CreateOrFindSessionScreen findOrCreate = new CreateOrFindSessionScreen(NetworkAction.Find | NetworkAction.Create);
            findOrCreate.SessionType = NetworkSessionType.PlayerMatch;
            findOrCreate.FindSessionProperties = FindSessionProperties;
            findOrCreate.CreateSessionProperties = CreateSessionProperties;
            ScreenManager.AddScreen(findOrCreate, ControllingPlayer);
        }

        /// <summary>
        /// Once the game is bought, the trial limits on items are lifted, the purchase hint gives
        /// way to stats, and the active menu's description is rewritten so any "unavailable in
        /// trial" suffix disappears.
        /// </summary>
        void ScreenManager_GamePurchased(object sender, EventArgs e)
        {
            UpdateMenuItems();

            labelPurchase.Style.Visibility = 0;
            labelStats.Style.Visibility = 1;

            if (mainMenu.Enabled)
            {
                menu_SelectionChanged(mainMenu, mainMenu.SelectedItem);
            }
            else if (gameTypeMenu.Enabled)
            {
                menu_SelectionChanged(gameTypeMenu, gameTypeMenu.SelectedItem);
            }
            else if (networkMenu.Enabled)
            {
                menu_SelectionChanged(networkMenu, networkMenu.SelectedItem);
            }
        }

        /// <summary>
        /// Builds a one-player team for a local pad. The name starts from GetLocalPlayerName and is
        /// replaced by the gamertag when a gamer is signed in on that pad. The player's Tag records
        /// the pad index.
        /// </summary>
        Team CreatePlayerTeam(PlayerIndex controllingPlayer, Color color)
        {
            string gamertag = Curling09.Utilities.GetLocalPlayerName(controllingPlayer);
            if (Gamer.SignedInGamers.Count > 0)
            {
                SignedInGamer gamer = Gamer.SignedInGamers[controllingPlayer];
                if (gamer != null)
                {
                    gamertag = gamer.Gamertag;
                }
            }

            Team team = new Team(color);
            Player player = new Player(team, gamertag);
            player.Tag = new LocalPlayerInfo(controllingPlayer);
            team.AddPlayer(player);

            return team;
        }

        private NetworkSessionProperties FindSessionProperties
        {
            get
            {
                NetworkSessionProperties properties = new NetworkSessionProperties();

                // Slots 0 and 1 are what a search must match: the game's VERSION and the match
                // type. Slot 1 stays unset when there is no match manager.
                properties[0] = CurlingGame.VERSION;

                if (ScreenManager.MatchManager != null)
                {
                    properties[1] = (int)ScreenManager.MatchManager.MatchType;
                }

                return properties;
            }
        }

        /// <summary>
        /// Starts from the search properties so a created session carries the same version and
        /// match type values that searches look for. It then stores the primary player's ranked
        /// wins, losses and ties in slots 5, 6 and 7, which needs a primary player with stats.
        /// </summary>
        private NetworkSessionProperties CreateSessionProperties
        {
            get
            {
                NetworkSessionProperties properties = FindSessionProperties;
                
                properties[5] = ScreenManager.PrimaryPlayer.Stats.RankedWins;
                properties[6] = ScreenManager.PrimaryPlayer.Stats.RankedLosses;
                properties[7] = ScreenManager.PrimaryPlayer.Stats.RankedTies;

                return properties;
            }
        }

        /// <summary>
        /// Adapts the shared input manager for the start menu: up and down pass straight through,
        /// while activation is answered by the Start button.
        /// </summary>
        class StartMenuInputManager : IMenuInputManager
        {
            /// <summary>
            /// The same object is held twice: as InputManager for IsStart, which the interface
            /// calls need not offer, and as IMenuInputManager for the pass-through calls.
            /// </summary>
            InputManager inputManager;

            IMenuInputManager implementation;

            public StartMenuInputManager(InputManager manager)
            {
                this.inputManager = manager;
                this.implementation = manager;
            }

            public bool IsUp(PlayerIndex? controller)
            {
                return this.implementation.IsUp(controller);
            }

            public bool IsDown(PlayerIndex? controller)
            {
                return this.implementation.IsDown(controller);
            }


            /// <summary>
            /// Reports activation only when Start is pressed, and selector receives the pressing
            /// pad, which becomes the menu's controller.
            /// </summary>
            public bool IsActivate(PlayerIndex? controller, out PlayerIndex selector)
            {
                return this.inputManager.IsStart(controller, out selector);
            }
        }
    }
}
