/*
 * Draws the match HUD bar at the top-left of the title-safe area: the current end label and, for
 * each team in shooting order, a colour icon, the score, pips for remaining shots and a marker on
 * the team now shooting. LoadContent hooks the MatchManager events, so MatchManager must be
 * assigned before the component loads. EndStarted sets the end label, EndPrepared lays out the
 * entries and publishes TopRight, and ShotStarted and ShotCompleted track the shooting team. Draw
 * shows nothing until an end has started and only issues sprite calls, so the caller must have
 * begun SpriteBatch.
 */
using System;
using System.Collections.Generic;
using dadooGames.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Curling09
{
    public class ScoreComponent : DrawableGameComponent
    {
        /// <summary>
        /// Size of one cell in the icon sheets; the layout also advances by ICON_WIDTH after each
        /// icon.
        /// </summary>
        private const int ICON_WIDTH = 43;
        private const int ICON_HEIGHT = 43;

        public MatchManagerBase MatchManager { get; set; }
        public SpriteBatch SpriteBatch { get; set; }
        /// <summary>
        /// Top-right corner of the background bar, recalculated in EndPrepared and announced
        /// through TopRightChanged.
        /// </summary>
        public Vector2 TopRight { get; private set; }

        public event EventHandler TopRightChanged;

        public bool IncludeShotsRemaining { get; set; }

        private Texture2D icons;
        private Texture2D iconsAssisted;

        private dadooGames.UI.SpriteSheetData iconData;

        /// <summary>
        /// Per-team layout and text, computed once per end in EndPrepared and only read in Draw.
        /// </summary>
        private class TeamEntry
        {
            public Rectangle IconSource;
            public string Text;
            public Vector2 IconPosition;
            public Vector2 TextPosition;
            public Color Color;
        }

        /// <summary>
        /// Keyed by team ID and filled from MatchManager.Teams in LoadContent; duplicate IDs make
        /// Add throw, and a shooting-order team missing here throws on lookup.
        /// </summary>
        private Dictionary<int, TeamEntry> entries = new Dictionary<int, TeamEntry>();
        /// <summary>
        /// Null between shots, so no team is marked as shooting.
        /// </summary>
        private int? currentTeamID = null;

        private Texture2D currentIndicator;
        private Texture2D corner;
        private Texture2D blank;

        private Vector2 endPosition;
        private Vector2 endOffset;

        private string endText;
        private SpriteFont endFont;
        private SpriteFont scoreFont;

        private Rectangle bounds;

        private Texture2D shots;
        private Rectangle fullShotSource;
        private Rectangle halfShotSource;

        public ScoreComponent(Game game)
            : base(game)
        {
            IncludeShotsRemaining = true;
        }

        protected override void LoadContent()
        {
            ContentManager content = Game.Content;

            // Subscribing here is why MatchManager must be set before LoadContent runs.
            MatchManager.EndStarted += MatchManager_EndStarted;
            MatchManager.EndPrepared += MatchManager_EndPrepared;
            MatchManager.ShotStarted += MatchManager_ShotStarted;
            MatchManager.ShotCompleted += MatchManager_ShotCompleted;
            MatchManager.Shooting += MatchManager_Shooting;

            Rectangle safeArea = Game.GraphicsDevice.Viewport.TitleSafeArea;

            scoreFont = content.Load<SpriteFont>("HUD/score-font");
            endFont = content.Load<SpriteFont>("HUD/score-end-font");
            icons = Game.Content.Load<Texture2D>("HUD/score-icons");
            iconsAssisted = Game.Content.Load<Texture2D>("HUD/score-icons-assisted");
            iconData = new dadooGames.UI.SpriteSheetData(icons, ICON_WIDTH, ICON_HEIGHT);

            blank = content.Load<Texture2D>("blank");
            corner = content.Load<Texture2D>("corner-10x10");
            currentIndicator = content.Load<Texture2D>("HUD/score-current");
            shots = content.Load<Texture2D>("HUD/score-shots");
            // The shots texture holds two equal halves side by side, a full pip on the left and a
            // half pip on the right; a 40-pixel-wide texture gives two 20-pixel sources.
            int shotButtonWidth = shots.Width / 2;
            fullShotSource = new Rectangle(0, 0, shotButtonWidth, shots.Height);
            halfShotSource = new Rectangle(shotButtonWidth, 0, shotButtonWidth, shots.Height);

            foreach (var team in MatchManager.Teams)
            {
                entries.Add(team.ID, new TeamEntry());
            }

            // determine offset fot the shooting order
            string widestEndText = String.Empty;
            switch (MatchManager.MatchType)
            {
                case MatchType.Traditional: widestEndText = Resources.End_Traditional; break;
                case MatchType.Targets: widestEndText = Resources.End_Targets; break;
                case MatchType.Skins: widestEndText = Resources.End_Skins; break;
            }
            widestEndText += Resources.Space + "99"; // leave space for two-digit ends
            endOffset = new Vector2();
            endOffset.X = endFont.MeasureString(widestEndText).X + 5;
            
            bounds = new Rectangle();
            bounds.X = safeArea.X;
            bounds.Y = safeArea.Y;
            bounds.Height = ICON_HEIGHT;

            // The end label sits 8 pixels in from the safe-area edge and 5 pixels down.
            endPosition = new Vector2(safeArea.X + 8, bounds.Y + 5);
            // endOffset turns into the absolute position where the first team entry starts, just
            // right of the widest end label.
            endOffset += endPosition;
            
            // Raising the bar 2 pixels after the label is placed leaves the label 7 pixels below
            // the bar's top edge.
            bounds.Y -= 2;
        }

        private void MatchManager_Shooting(object sender, EventArgs e)
        {
        }

        private void MatchManager_ShotStarted(Data.EventArgs<Data.Shot> args)
        {
            // The thrown stone's team becomes current, and Draw marks its icon until the shot
            // completes.
            currentTeamID = args.Target.Stone.Team.ID;
        }

        private void MatchManager_ShotCompleted(Data.EventArgs<Data.Shot> args)
        {
            currentTeamID = null;
        }

        private void MatchManager_EndStarted(Data.EventArgs<Data.End> args)
        {
            switch (MatchManager.MatchType)
            {
                case MatchType.Traditional:
                    // Until the first EndStarted sets this text, Draw skips the whole HUD.
                    endText = Resources.End_Traditional + Resources.Space + args.Target.Number;
                    break;

                case MatchType.Targets:
                    endText = Resources.End_Targets + Resources.Space + args.Target.Number;
                    break;

                case MatchType.Skins:
                    endText = Resources.End_Skins + Resources.Space + args.Target.Number;
                    break;
            }
        }

        /// <summary>
        /// Lays out the entries left to right in shooting order. Each entry is an icon (ICON_WIDTH
        /// wide), then the score text, then a 20 pixel gap. Text width is measured with scoreFont,
        /// which the score is drawn with.
        /// </summary>
        private void MatchManager_EndPrepared(Data.EventArgs<Data.End> args)
        {
            Vector2 entryPosition = endOffset;

            TeamEntry entry;
            foreach (var team in MatchManager.ShootingOrder)
            {
                entry = entries[team.ID];
                entry.Color = team.Color;
                // The icon cell is the team colour's index in TEAM_COLORS, so cells in the sheet
                // follow that list's order.
                entry.IconSource = iconData[CurlingGame.TEAM_COLORS.IndexOf(team.Color)];
                // Scores are read only here, so the HUD shows the score as it stood when the end
                // was prepared.
                entry.Text = MatchManager.Score[team].ToString();

                entry.IconPosition.X = entryPosition.X;
                entry.IconPosition.Y = entryPosition.Y - 5;
                entryPosition.X += ICON_WIDTH;
                entry.TextPosition.X = entryPosition.X;
                entry.TextPosition.Y = entryPosition.Y;
                entryPosition.X += scoreFont.MeasureString(entry.Text).X + 20;
            }

            // Example: safe-area X 64 and an end label 60 wide put the first icon at 137 and its
            // text at 180; with two one-character scores 12 wide, the run ends at 287, so Width =
            // ceil(287 - 64 - 5) = 218 and the bar closes 15 pixels after the last score.
            bounds.Width = (int)Math.Ceiling(entryPosition.X - bounds.X - 5);
            TopRight = new Vector2(bounds.Right, bounds.Top);
            if (TopRightChanged != null) TopRightChanged(this, EventArgs.Empty);
        }

        public override void Draw(GameTime gameTime)
        {
            if (!String.IsNullOrEmpty(endText))
            {
                Color textColor = new Color(0.1f, 0.1f, 0.1f);
                
                dadooGames.UI.DrawingHelper.DrawRectangle(bounds, Color.White.WithAlpha(0.5f), corner, blank, SpriteBatch);
                SpriteBatch.DrawString(endFont, endText, endPosition, textColor);

                TeamEntry entry;
                foreach (var team in MatchManager.ShootingOrder)
                {
                    entry = entries[team.ID];

                    // The assisted sheet is read with source rectangles computed from the regular
                    // sheet, so both sheets must share the same cell layout.
                    if (ScreenManager.Current.VisualAssistance)
                    {
                        // Inactive teams are drawn light grey at 70% opacity.
                        SpriteBatch.Draw(iconsAssisted, entry.IconPosition, entry.IconSource, team.Active ? Color.White : Color.LightGray.WithAlpha(0.7f));
                    }
                    else
                    {
                        SpriteBatch.Draw(icons, entry.IconPosition, entry.IconSource, team.Active ? Color.White : Color.LightGray.WithAlpha(0.7f));
                    }

                    if (IncludeShotsRemaining && team.Active)
                    {
                        Vector2 shotsPosition = new Vector2();
                        shotsPosition.X = entry.IconPosition.X + 2;
                        // Pips sit in a row just above the bar's top edge, starting 2 pixels right
                        // of the team's icon.
                        shotsPosition.Y = bounds.Y - shots.Height;
                        
                        int shotsRemaining = MatchManager.GetShotsRemaining(team);
                        // Each full pip stands for two shots and an odd remainder draws a half
                        // pip; with 5 shots left, i = 5 and 3 draw full pips and i = 1 draws a
                        // half pip after them.
                        for (int i = shotsRemaining; i > 0; i -= 2)
                        {
                            if (i == 1)
                            {
                                SpriteBatch.Draw(shots,
                                    shotsPosition,
                                    halfShotSource,
                                    team.Color);
                            }
                            else
                            {
                                SpriteBatch.Draw(shots,
                                    shotsPosition,
                                    fullShotSource,
                                    team.Color);
                                shotsPosition.X += fullShotSource.Width;
                            }
                        }
                    }

                    // The shooting marker is hidden in visual-assistance mode; it sits 7 pixels
                    // right and 9 pixels down inside the icon.
                    if (currentTeamID.HasValue && currentTeamID.Value == team.ID && !ScreenManager.Current.VisualAssistance)
                    {
                        Vector2 indicatorPosition = entry.IconPosition;
                        indicatorPosition.X += 7;
                        indicatorPosition.Y += 9;
                        // The team whose colour is TEAM_COLORS[1] gets a 75% black marker, and
                        // every other team a white one.
                        Color indicatorColor = (entry.Color == CurlingGame.TEAM_COLORS[1] ? Color.Black.WithAlpha(0.75f) : Color.White);
                        SpriteBatch.Draw(currentIndicator, indicatorPosition, indicatorColor);
                    }

                    // Inactive teams' scores are drawn grey instead of the dark text colour.
                    SpriteBatch.DrawString(scoreFont, entry.Text, entry.TextPosition, team.Active ? textColor : Color.Gray);
                }
            }
        }
    }
}
