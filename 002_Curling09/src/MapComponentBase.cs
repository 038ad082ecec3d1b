using System;
using dadooGames;
using dadooGames.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Curling09
{
    /// <summary>
    /// Provides a base implementation to display a map of the house with the counting
    /// stones, an optional lock and the target broom of the skip.
    /// </summary>
    public abstract class MapComponentBase : DrawableGameComponent
    {
        /// <summary>
        /// Zero, so the map sits flush at the right edge of the title safe area.
        /// </summary>
        protected const int PADDING = 0;

        private const int ICON_WIDTH = 22;
        private const int ICON_HEIGHT = 22;
        protected ISkipTargetProvider skipBroom;

        private Texture2D blank;
        private Texture2D corner;
        protected Rectangle backgroundArea;
        protected Texture2D background;
        protected Texture2D broom;
        private string[] countingTexts;
        private Vector2[] countingSizes;
        private Texture2D icons;
        private Texture2D iconsAssisted;
        private SpriteSheetData iconData;
        private SpriteFont countingFont;
        private int countingIconIndex;
        private int countingIndex;
        private bool showLock;
        protected Vector2 scale;
        protected Vector2 origin;
        protected int centerLine;
        protected float hogLine;

        /// <summary>
        /// If <c>true</c>, the map should draw as the player is looking facing the house;
        /// otherwise the player is looking at their hand.
        /// </summary>
        public bool IsForwardView { get;  set; }

        /// <summary>
        /// Gets or sets the <see cref="SpriteBatch"/> used to draw the map.
        /// </summary>
        public SpriteBatch SpriteBatch { get; set; }

        /// <summary>
        /// Gets the top left corner position of the map.
        /// </summary>
        public Vector2 TopLeftCorner
        {
            get { return this.origin; }
        }

        protected int Width { get; private set; }
        protected int Height { get; private set; }
        protected GameTime GameTime { get; private set; }

        /// <summary>
        /// Gets or sets whether the lock should be draw.
        /// </summary>
        protected bool Locked
        {
            get { return this.showLock; }
            set { this.showLock = value; }
        }

        /// <summary>
        /// Constructs an instance of <see cref="MapComponentBase"/> with the specified
        /// parameters.
        /// </summary>
        /// <param name="game">The <see cref="Game"/> isntance.</param>
        public MapComponentBase(Game game)
            : base(game)
        {
            // Pixel size of the map; the 4.75 m by 8.23 m scale below is derived from it.
            this.Width = 176;
            this.Height = 300;

            // Starts with no counting stones shown.
            this.ClearCountingStones();
        }

        /// <summary>
        /// Sets the count of stones to display in the bottom right corner of the
        /// <see cref="MapComponentBase"/>.
        /// </summary>
        /// <param name="color">The color of the stone.</param>
        /// <param name="count">The number of stones.</param>
        /// <remarks>
        /// Only the colors Red, White, Blue, Green, and Yellow are supported.
        /// </remarks>
        protected void SetCountingStones(Color color, int count)
        {
            // A color not in TEAM_COLORS gives -1, which hides the counting stones like
            // ClearCountingStones.
            this.countingIconIndex = CurlingGame.TEAM_COLORS.IndexOf(color);
            // Stored zero-based and limited to at least 0, so a count of 0 or 1 both show "1x";
            // more than 10 would go past the ten prepared texts.
            this.countingIndex = Math.Max(0, count - 1);
        }

        protected void ClearCountingStones()
        {
            this.countingIconIndex = -1;
        }

        /// <inheritdoc />
        protected override void LoadContent()
        {
            Rectangle safeArea = this.Game.GraphicsDevice.Viewport.TitleSafeArea;

            this.corner = this.Game.Content.Load<Texture2D>(@"corner-15x15");
            this.blank = this.Game.Content.Load<Texture2D>(@"blank");

            this.hogLine = Conversions.MetersToUnits(33.22f);
            this.background = this.Game.Content.Load<Texture2D>(@"HUD/map-background");
            this.broom = this.Game.Content.Load<Texture2D>(@"HUD/map-broom");
            this.countingFont = this.Game.Content.Load<SpriteFont>(@"HUD/map-count-font");
            // The texts "1x" to "10x" and their sizes are built once here, so Draw does no string
            // building or measuring.
            this.countingTexts = new string[10];
            this.countingSizes = new Vector2[this.countingTexts.Length];

            for (int i = 0; i < this.countingTexts.Length; ++i)
            {
                this.countingTexts[i] = (i + 1) + "x";
                this.countingSizes[i] = this.countingFont.MeasureString(
                    this.countingTexts[i]);
            }

            this.icons = this.Game.Content.Load<Texture2D>(@"HUD/map-icons");
            this.iconsAssisted = this.Game.Content.Load<Texture2D>(
                @"HUD/map-icons-assisted");
            this.iconData = new SpriteSheetData(this.icons, ICON_WIDTH, ICON_HEIGHT);
            this.origin = new Vector2();
            // Puts the map at the top right of the title safe area.
            this.origin.X = safeArea.X + safeArea.Width - this.Width;
            this.origin.Y = safeArea.Y;
            this.centerLine = (int)this.origin.X + this.Width / 2;
            // Scale in pixels per simulation unit: 176 pixels across 4.75 m of sheet width and 300
            // pixels across 8.23 m of sheet length.
            this.scale.X = this.Width / Conversions.MetersToUnits(4.75f);
            this.scale.Y = this.Height / Conversions.MetersToUnits(8.23f);
            this.backgroundArea = new Rectangle();
            this.backgroundArea.X = (int)this.origin.X;
            this.backgroundArea.Y = (int)this.origin.Y;
            this.backgroundArea.Width = this.Width;
            this.backgroundArea.Height = this.Height;

            this.skipBroom = this.Game.Services.GetService(
                typeof(ISkipTargetProvider)) as ISkipTargetProvider;

            if (this.skipBroom == null)
            {
                // The map cannot draw the skip's broom without this service, so loading stops
                // here.
                throw new ArgumentNullException("ISkipTargetProvider");
            }
        }

        /// <inheritdoc />
        public override void Draw(GameTime gameTime)
        {
            this.GameTime = gameTime;

            if (this.Enabled && this.Visible)
            {
                Rectangle corners = this.backgroundArea;
                // The frame extends 15 pixels left and right and 25 pixels above and below the
                // map, and the count text is drawn under its bottom edge.
                corners.Inflate(15, 25);
                DrawingHelper.DrawRectangle(
                    corners,
                    Color.White.WithAlpha(0.5f),
                    this.corner,
                    this.blank,
                    this.SpriteBatch);

                // Draw the counting stones
                int width;
                Vector2 position;

                if (this.countingIconIndex >= 0)
                {
                    width = (int)this.countingSizes[this.countingIndex].X;
                    position = new Vector2();
                    // Right-aligns the count text and icon: the text ends an icon width before the
                    // map's right edge.
                    position.X = this.backgroundArea.Right - ICON_WIDTH - width;
                    position.Y = corners.Bottom;

                    this.SpriteBatch.DrawString(
                        this.countingFont,
                        this.countingTexts[this.countingIndex],
                        position,
                        new Color(0.25f, 0.25f, 0.25f));

                    position.X += width + 3;
                    position.Y += 4;

                    this.SpriteBatch.Draw(
                        ScreenManager.Current.VisualAssistance ?
                            this.iconsAssisted : this.icons,
                        position,
                        this.iconData[this.countingIconIndex],
                        Color.White);
                }

                if (this.showLock)
                {
                    Vector2 lockPosition = new Vector2();
                    // 11 is half the 22-pixel icon width, so the lock is centered on the center
                    // line.
                    lockPosition.X = this.centerLine - 11;
                    lockPosition.Y = this.backgroundArea.Center.Y +
                        (this.IsForwardView ? 30 : -50);
                    // Frame 4 of the icon sheet is used for the lock.
                    this.SpriteBatch.Draw(
                        this.icons,
                        lockPosition,
                        this.iconData[4],
                        Color.White.WithAlpha(0.4f));
                }

                SpriteEffects spriteSide = this.IsForwardView ?
                    SpriteEffects.None :
                    SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically;

                this.SpriteBatch.Draw(
                    this.background, this.backgroundArea, null,
                    Color.White, 0.0f, Vector2.Zero, spriteSide, 0.0f);

                // Drawn after the background and before the broom, so stones appear over the house
                // and the broom is on top.
                this.DrawManagerSpecificInformation();

                Vector2? target = this.skipBroom.TargetPosition;

                if (target != null)
                {
                    Vector2 targetScreen;
                    this.SimulationToScreen(target.Value, out targetScreen);
                    // Anchors the broom at the bottom center of its texture so the tip marks the
                    // target.
                    targetScreen.X -= this.broom.Width / 2;
                    targetScreen.Y -= this.broom.Height;

                    this.SpriteBatch.Draw(this.broom, targetScreen, DrawingHelper.Blue);
                }
            }
        }

        /// <summary>
        /// Derived classes should draw the information that is specific to the match
        /// manager.
        /// </summary>
        protected abstract void DrawManagerSpecificInformation();

        /// <summary>
        /// Translates a location in the simulation world to a screen position.
        /// </summary>
        /// <param name="simulation">
        /// The location in the simulation world to translate.
        /// </param>
        /// <param name="screen">The output location.</param>
        protected void SimulationToScreen(Vector2 simulation, out Vector2 screen)
        {
            screen = new Vector2();

            screen.X = this.centerLine +
                (int)(simulation.X * this.scale.X * (this.IsForwardView ? 1 : -1));

            if (this.IsForwardView)
            {
                // Y is measured from the hog line; in the forward view distance grows upward from
                // the bottom edge, and in the rear view it grows downward from the top.
                screen.Y = this.backgroundArea.Bottom -
                    (int)((simulation.Y - this.hogLine) * this.scale.Y);
            }
            else
            {
                screen.Y = this.backgroundArea.Y +
                    (int)((simulation.Y - this.hogLine) * this.scale.Y);
            }
        }
    }
}
