/*
 * Draws an award notification as a blue rounded panel that first holds only the award icon and
 * then widens to show the award text. LoadContent loads the textures and fixes the collapsed panel
 * and icon rectangles from Position, so Position must be set before content loads. OnShowing reads
 * the current award event, builds the text and chooses the icon, then measures the text to place
 * it and size the widened panel. Draw picks a look per transition state: it fades in the icon
 * panel, grows the width, holds, then fades everything out. Progressive awards show progress
 * against the goal with the locked icon; other awards show the unlocked message with the unlocked
 * icon.
 */
using System;
using dadooGames;
using dadooGames.Awards;
using dadooGames.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Curling09
{
    class AwardComponent : AwardDisplayComponent, IPositional
    {
        private const int PADDING = 15;
        private Texture2D corner;
        private Texture2D blank;
        private string text;
        private Vector2 textPosition;
        private Rectangle showingBounds;
        private Rectangle expandedBounds;
        private Point iconSize;
        private SpriteBatch spriteBatch;
        private Texture2D lockedAwards;
        private SpriteSheetData lockedSpriteData;
        private Texture2D unlockedAwards;
        private SpriteSheetData unlockedSpriteData;

        private Rectangle iconDestination;
        private Rectangle iconSource;
        private Texture2D iconTexture;

        public Vector2 Position { get; set; }
        public SpriteFont Font { get; set; }

        public AwardComponent(Game game)
            : base(game)
        {
        }

        protected override void LoadContent()
        {
            // Icons are drawn at 32x34, half the 64x68 sprite sheet cells, so the collapsed panel
            // is 32+30 = 62 wide and 34+30 = 64 high.
            iconSize = new Point(32, 34);
            spriteBatch = new SpriteBatch(GraphicsDevice);
            corner = Game.Content.Load<Texture2D>("corner-15x15");
            blank = Game.Content.Load<Texture2D>("blank");
            lockedAwards = Game.Content.Load<Texture2D>("locked-awards");
            // Cells are looked up by award ID in OnShowing to get the source rectangle.
            lockedSpriteData = new SpriteSheetData(lockedAwards, 64, 68);
            unlockedAwards = Game.Content.Load<Texture2D>("unlocked-awards");
            unlockedSpriteData = new SpriteSheetData(unlockedAwards, 64, 68);
            // Position is read only here, so moving the component after LoadContent does not move
            // the panel.
            showingBounds = new Rectangle();
            showingBounds.X = (int)Position.X;
            showingBounds.Y = (int)Position.Y;
            showingBounds.Width = iconSize.X + (2 * PADDING);
            showingBounds.Height = iconSize.Y + (2 * PADDING);

            iconDestination = new Rectangle();
            iconDestination.X = showingBounds.X + PADDING;
            iconDestination.Y = showingBounds.Y + PADDING;
            iconDestination.Width = iconSize.X;
            iconDestination.Height = iconSize.Y;
        }

        protected override void OnShowing()
        {
            // Font must be assigned before this runs, since the text is measured below.
            var award = AwardManager.ByID(CurrentEvent.Value.AwardID);
            if (IsProgressive)
            {
                text = String.Concat(award.Name, Environment.NewLine, CurrentEvent.Value.Progress.Value, "/", award.Goal);
                iconTexture = lockedAwards;
                iconSource = lockedSpriteData[award.ID];
            }
            else
            {
                text = String.Concat(award.Name, Environment.NewLine, Resources.AwardUnlocked);
                iconTexture = unlockedAwards;
                iconSource = unlockedSpriteData[award.ID];
            }

            var measuredSize = Font.MeasureString(text);

            textPosition = new Vector2();
            textPosition.X = iconDestination.Right + PADDING;
            // Centers the text vertically in the panel; a text 40 high in the 64-high panel starts
            // 12 below the top.
            textPosition.Y = showingBounds.Y + ((showingBounds.Height - measuredSize.Y) / 2);

            expandedBounds = showingBounds;
            // Adds the rounded-up text width plus one padding after it; text 100.4 wide gives 62 +
            // 101 + 15 = 178.
            expandedBounds.Width += ((int)Math.Ceiling(measuredSize.X) + PADDING);
        }

        protected override void Draw(GameTime gameTime, TransitionState state, float progress)
        {
            // Non-premultiplied blending lets the WithAlpha colors fade with plain alpha.
            spriteBatch.Begin(
                              SpriteSortMode.Deferred,
                              BlendState.NonPremultiplied);

            switch (state)
            {
                case TransitionState.FadeIn:
                    DrawingHelper.DrawRectangle(showingBounds, DrawingHelper.Blue.WithAlpha(progress),
                        corner, blank,
                        spriteBatch);
                    spriteBatch.Draw(iconTexture, iconDestination, iconSource, Color.White.WithAlpha(progress));
                    break;
                case TransitionState.Expanding:
                    var bounds = expandedBounds;
                    // Grows the width from the collapsed to the expanded size; with 62 and 178 at
                    // progress 0.5 it is 62 + ceil(116 × 0.5) = 120.
                    bounds.Width = showingBounds.Width + (int)Math.Ceiling(((expandedBounds.Width - showingBounds.Width) * progress));
                    DrawingHelper.DrawRectangle(bounds, DrawingHelper.Blue,
                        corner, blank,
                        spriteBatch);
                    spriteBatch.Draw(iconTexture, iconDestination, iconSource, Color.White);
                    // Text alpha is shaped by TransitionManager.Cubic instead of following
                    // progress directly.
                    spriteBatch.DrawString(Font, text, textPosition, Color.White.WithAlpha(TransitionManager.Cubic(progress)));
                    break;
                case TransitionState.Showing:
                    DrawingHelper.DrawRectangle(expandedBounds, DrawingHelper.Blue,
                        corner, blank,
                        spriteBatch);
                    spriteBatch.Draw(iconTexture, iconDestination, iconSource, Color.White);
                    spriteBatch.DrawString(Font, text, textPosition, Color.White);
                    break;
                case TransitionState.FadeOut:
                    // Progress is reversed so the panel starts opaque and fades as the transition
                    // advances, then shaped by EaseOut with Quadratic.
                    progress = TransitionManager.EaseOut(1f - progress, TransitionManager.Quadratic);
                    DrawingHelper.DrawRectangle(expandedBounds, DrawingHelper.Blue.WithAlpha(progress),
                        corner, blank,
                        spriteBatch);
                    spriteBatch.Draw(iconTexture, iconDestination, iconSource, Color.White.WithAlpha(progress));
                    spriteBatch.DrawString(Font, text, textPosition, Color.White.WithAlpha(progress));
                    break;
            }
            spriteBatch.End();
        }
    }
}
