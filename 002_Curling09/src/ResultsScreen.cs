/*
 * Shows the end-of-match results: a picture of one end above a grid with one row per team and one
 * column per end, plus each team's match total. The constructor turns the match manager's ends and
 * the per-end captures into EndData entries with summary text. LoadContent loads art and computes
 * every rectangle once, so Draw only reads the stored layout. HandleInput moves the selected end
 * with left and right, and Draw highlights that column and shows its capture and summaries. Rows
 * follow the order from GetSortedTeams, and Draw indexes the teams array and the per-row
 * rectangles with the same row number.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using dadooGames.UI;
using Microsoft.Xna.Framework.Audio;
using Curling09.Data;
 
namespace Curling09
{
    class ResultsScreen : GameScreen
    {
        #region Structure
 
        /// <summary>
        /// Everything Draw needs for one end column. Summary strings and ScoringTeam are filled
        /// once in the constructor; ScoringTeam stays null when no team scored.
        /// </summary>
        class EndData
        {
            public int End;
            public string EndSummary;
            public Team ScoringTeam;
            public Result Score;
            public string ScoringSummary;
            public bool IsExtra;
            public Texture2D Capture;
        }
 
        #endregion
 
        #region Constants
        #endregion
 
        #region Enums
 
        #endregion
 
        #region Fields
 
        MatchManagerBase matchManager;
        /// <summary>
        /// One entry per grid column, in column order; Draw indexes it with the column number and
        /// with currentIndex.
        /// </summary>
        EndData[] data;
        int endColumnCount;
        /// <summary>
        /// The selected column. It starts on the last column and stays within 0 to endColumnCount -
        /// 1.
        /// </summary>
        int currentIndex;
 
        SpriteBatch spriteBatch;
 
        int numRows;
        int numColumns;
 
        Rectangle capturePosition;
        Vector2 summaryPosition;
 
        /// <summary>
        /// Per-row rectangles for the team name, left of the grid, and the match total, right of
        /// the capture; index i matches teams[i].
        /// </summary>
        Rectangle[] teamOrigins;
        /// <summary>
        /// Indexed [column, row], matching data[column] and teams[row].
        /// </summary>
        Rectangle[,] endOrigins;
        Rectangle[] scoreOrigins;
        /// <summary>
        /// Padding is the gap between a cell's edge and its text; margin is the space added around
        /// each cell when laying out the grid.
        /// </summary>
        Point cellPadding;
        Point cellMargin;
 
        SpriteFont endScoreFont;
        SpriteFont teamNameFont;
        SpriteFont summaryFont;
 
        /// <summary>
        /// Teams in descending order of match score; the array index is the grid row.
        /// </summary>
        Team[] teams;
 
        Texture2D trees;
        Texture2D raysSmall;
        Texture2D raysLarge;
        Texture2D halo;
        Texture2D blank;
        Texture2D corner;
        Texture2D endIndicator;
 
        Color skyColor;
        /// <summary>
        /// White at alpha 32, 16 and 8 out of 255, used to tint the overlay textures faintly.
        /// </summary>
        Color opaque32;
        Color opaque16;
        Color opaque8;
 
        Vector2 treeCenter;
        Vector2 raysSmallCenter;
        Vector2 raysLargeCenter;
        Vector2 screenCenter;
        /// <summary>
        /// Decreased on every Draw call, so the rays turn at a rate set by the frame rate.
        /// </summary>
        float raysSmallRotation;
        float raysLargeRotation;
 
        Rectangle fullScreen;
 
        ImageLabel labelContinue;
 
        BloomComponent bloomComponent;
 
        SpriteFont fontHeading;
        string titleMatch;
        Vector2 titleMatchPosition;
 
        string titleNetwork;
        Vector2 titleNetworkPosition;

        private SoundEffect navigationSound;
        #endregion
 
        #region Construction
        #endregion
 
        #region Methods
 
        #region Constructor
 
        public ResultsScreen(List<Texture2D> captures)
        {
            // Each end needs a capture to show, so a null or empty list is rejected at once.
            if (captures == null || captures.Count < 1)
                throw new InvalidOperationException();
 
            this.TransitionOnTime = TimeSpan.FromMilliseconds(250);
 
            matchManager = this.ScreenManager.MatchManager;
 
            // Sorting needs matchManager, so it must come after that field is set.
            this.teams = GetSortedTeams();
 
            List<End> ends = matchManager.Ends;
            End end;
            EndData eData;
            bool extraEnd = false;
            int numEnds = captures.Count;
 
            // When the match ran into extra ends, the grid gets one column per regular end plus a
            // single extra column, whatever the number of captures.
            if (matchManager.NumberOfExtraEnds > 0)
            {
                extraEnd = true;
                numEnds = matchManager.NumberOfEnds + 1;
            }
 
            data = new EndData[numEnds];
 
            // endColumnCount holds the column count, not an index. Navigation clamps to
            // endColumnCount - 1.
            endColumnCount = numEnds;
            currentIndex = endColumnCount - 1;
 
            bool isExtra = false;
 
            // With extra ends, the last column shows the last End in the list, while the other
            // columns take ends[i] in order; isExtra turns true only on that last pass.
            for (int i = 0; i < data.Length; i++)
            {
                if (extraEnd && i == data.Length - 1)
                {
                    end = ends[ends.Count - 1];
                    isExtra = true;
                }
                else
                {
                    end = ends[i];
                }
 
                eData = new EndData();
                eData.End = end.Number;
                eData.Score = end.Score;
                eData.IsExtra = isExtra;
                // End numbers start at 1, so end 1 takes captures[0].
                eData.Capture = captures[eData.End - 1];
 
                int max = 0;
                int score;
 
                // Picks the team with the highest strictly positive score. For scores {A: 0, B:
                // 2}, max ends at 2 and ScoringTeam is B. On a tie the first team found keeps the
                // spot, and if all scores are 0 no team is chosen.
                foreach (Team team in eData.Score.Keys)
                {
                    score = eData.Score[team];
 
                    if (score > max)
                    {
                        max = score;
                        eData.ScoringTeam = team;
                    }
                }
 
                switch (matchManager.MatchType)
                {
                    case MatchType.Traditional:
                        eData.EndSummary = Resources.End_Traditional + Resources.Space + eData.End;
                        break;
                    case MatchType.Targets:
                        eData.EndSummary = Resources.End_Targets + Resources.Space + eData.End;
                        break;
                    case MatchType.Skins:
                        eData.EndSummary = Resources.End_Skins + Resources.Space + eData.End;
                        break;
                }
 
                // No points in the end: the summary is the blank text for the match type.
                if (max == 0)
                {
                    switch (matchManager.MatchType)
                    {
                        case MatchType.Traditional:
                            eData.ScoringSummary = Resources.Results_Blank_Traditional;
                            break;
                        case MatchType.Targets:
                            eData.ScoringSummary = Resources.Results_Blank_Targets;
                            break;
                        case MatchType.Skins:
                            eData.ScoringSummary = Resources.Results_Blank_Skins;
                            break;
                    }
                }
                else if (eData.ScoringTeam != null)
                {
                    // A score of exactly 1 uses the single-point formats, and a larger score the
                    // multi-point ones; only the Traditional type also tells a steal from a normal
                    // score.
                    if (max == 1)
                    {
                        switch (matchManager.MatchType)
                        {
                            case MatchType.Traditional:
                                if (eData.Score.IsSteal)
                                {
                                    eData.ScoringSummary =
                                        string.Format(Resources.Results_SingleStealFormat_Traditional,
                                        eData.ScoringTeam.GetSkipName(), max);
                                }
                                else
                                {
                                    eData.ScoringSummary =
                                        string.Format(Resources.Results_SingleScoreFormat_Traditional,
                                        eData.ScoringTeam.GetSkipName(), max);
                                }
                                break;
                            case MatchType.Targets:
                                    eData.ScoringSummary =
                                        string.Format(Resources.Results_SingleScoreFormat_Targets,
                                        eData.ScoringTeam.GetSkipName(), max);
                                break;
                            case MatchType.Skins:
                                    eData.ScoringSummary =
                                        string.Format(Resources.Results_SingleScoreFormat_Skins,
                                        eData.ScoringTeam.GetSkipName(), max);
                                break;
                        }
                    }
                    else
                    {
                        switch (matchManager.MatchType)
                        {
                            case MatchType.Traditional:
                                if (eData.Score.IsSteal)
                                {
                                    eData.ScoringSummary =
                                        string.Format(Resources.Results_MultiStealFormat_Traditional,
                                        eData.ScoringTeam.GetSkipName(), max);
                                }
                                else
                                {
                                    eData.ScoringSummary =
                                        string.Format(Resources.Results_MultiScoreFormat_Traditional,
                                        eData.ScoringTeam.GetSkipName(), max);
                                }
                                break;
                            case MatchType.Targets:

                                eData.ScoringSummary =
                                    string.Format(Resources.Results_MultiScoreFormat_Targets,
                                    eData.ScoringTeam.GetSkipName(), max);
                                
                                break;
                            case MatchType.Skins:
                                eData.ScoringSummary =
                                    string.Format(Resources.Results_MultiScoreFormat_Skins,
                                    eData.ScoringTeam.GetSkipName(), max);
                                
                                break;
                        }
                    }
                }
 
                data[i] = eData;
            }
        }
 
        #endregion
 
        public override void UnloadContent()
        {
            // Bloom content is released and the field cleared, so a second unload will not dispose
            // it again.
            base.UnloadContent();
 
            if (bloomComponent != null)
            {
                bloomComponent.DisposeContent();
                bloomComponent = null;
            }
            spriteBatch.Dispose();
        }
 
        public override void LoadContent()
        {

            this.navigationSound = this.Game.Content.Load<SoundEffect>("Sounds/Menu/navigate");

            // Bloom is set up here, and Draw later calls it between the background pass and the
            // foreground pass.
            bloomComponent = new BloomComponent(Game);
            bloomComponent.Settings.Threshold = 0.4f;
            bloomComponent.Settings.BlurAmount = 6;
            bloomComponent.Settings.BloomIntensity = 0.5f;
            bloomComponent.Settings.BaseIntensity = 1;
            bloomComponent.Settings.BloomSaturation = 2;
            bloomComponent.Settings.BaseSaturation = 1;
            bloomComponent.Initialize();
            
            blank = this.Game.Content.Load<Texture2D>("blank");
            corner = this.Game.Content.Load<Texture2D>("corner-10x10");

            this.spriteBatch = new SpriteBatch(this.ScreenManager.GraphicsDevice);
            this.endScoreFont = this.Game.Content.Load<SpriteFont>("Fonts/font2");
            this.teamNameFont = this.Game.Content.Load<SpriteFont>("Fonts/team-name");
            this.summaryFont = this.ScreenManager.DefaultFont;
 
            this.skyColor = new Color((byte)51, (byte)155, (byte)204);
            this.opaque32 = new Color((byte)255, (byte)255, (byte)255, (byte)32);
            this.opaque16 = new Color((byte)255, (byte)255, (byte)255, (byte)16);
            this.opaque8 = new Color((byte)255, (byte)255, (byte)255, (byte)8);

            this.trees = this.Game.Content.Load<Texture2D>("Results/trees");
            this.raysSmall = this.Game.Content.Load<Texture2D>("Results/rays-small");
            this.raysLarge = this.Game.Content.Load<Texture2D>("Results/rays-large");
            this.halo = this.Game.Content.Load<Texture2D>("Results/halo");
            this.endIndicator = this.Game.Content.Load<Texture2D>("Results/end-indicator");

            this.fullScreen = new Rectangle();
            this.fullScreen.Width = this.ScreenManager.GraphicsDevice.Viewport.Width;
            this.fullScreen.Height = this.ScreenManager.GraphicsDevice.Viewport.Height;            
 
            Rectangle titleSafe = this.ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;
            this.screenCenter =
                new Vector2(this.ScreenManager.GraphicsDevice.Viewport.Width / 2,
                this.ScreenManager.GraphicsDevice.Viewport.Height / 2);
            this.treeCenter =
                new Vector2(this.trees.Width / 2, this.trees.Height / 2);
 
            this.raysSmallCenter =
                new Vector2(this.raysSmall.Width / 2, this.raysSmall.Height / 2);
            this.raysLargeCenter =
                new Vector2(this.raysLarge.Width / 2, this.raysLarge.Height / 2);
 
            // The capture takes the middle half of the viewport. On 1280 by 720 it is 640 by 360
            // at X 320; its Y is set below, once the total height is known.
            this.capturePosition = new Rectangle();
            this.capturePosition.X = Game.GraphicsDevice.Viewport.Width / 4;
            this.capturePosition.Width = Game.GraphicsDevice.Viewport.Width / 2;
            this.capturePosition.Height = Game.GraphicsDevice.Viewport.Height / 2;
 
            this.numColumns = this.data.Length;
            // One grid row per team, so the row count matches the length of the sorted teams
            // array.
            this.numRows = matchManager.Teams.Count;
 
            this.endOrigins = new Rectangle[this.numColumns, this.numRows];
            this.teamOrigins = new Rectangle[this.numRows];
            this.scoreOrigins = new Rectangle[this.numRows];

            this.cellPadding = new Point();
            this.cellPadding.X = 10;
            this.cellPadding.Y = 5;
            this.cellMargin = new Point();
            this.cellMargin.X = 2;
            this.cellMargin.Y = 3;
 
            // Cell size comes from the measured size of the digit 0 plus padding on both sides.
            // For example, a 12-pixel wide glyph gives 10 * 2 + 12 = 32 pixels across.
            Vector2 endScoreMeasure = this.endScoreFont.MeasureString(0.ToString());
            Point endScoreDim = new Point();
            endScoreDim.X = this.cellPadding.X * 2 +
                                  (int)Math.Ceiling(endScoreMeasure.X);
            endScoreDim.Y = this.cellPadding.Y * 2 +
                                  (int)Math.Ceiling(endScoreMeasure.Y);
 
            // The block stacks the summary line, the capture, then the grid, with gaps between
            // them, and is centred vertically in the title-safe area.
            int captureGap = 10;
            int gridHeight = (endScoreDim.Y + this.cellMargin.Y) * this.numRows;
            int captureHeight = this.capturePosition.Height;
            int summaryHeight = 30;
            int summaryFontHeight = this.summaryFont.LineSpacing + 2;
 
            int allHeight = gridHeight + captureHeight + summaryHeight + summaryFontHeight + (3 * captureGap);
            int allY =
                titleSafe.Y + (titleSafe.Height - allHeight) / 2;
 
            this.summaryPosition = new Vector2();
            // The summary text is right-aligned against this X, 5 pixels inside the capture's
            // right edge.
            this.summaryPosition.X = capturePosition.Right - 5;
            this.summaryPosition.Y = allY;
            this.capturePosition.Y = (int)this.summaryPosition.Y + summaryFontHeight + captureGap;
 
            Point gridPos = new Point();
            gridPos.X = this.capturePosition.X;
            gridPos.Y = this.capturePosition.Y + captureHeight + captureGap;
            
            Rectangle endOrigin = new Rectangle();
            Rectangle teamOrigin = new Rectangle();
            Rectangle scoreOrigin = new Rectangle();
            Point cell = gridPos;
            
            // Walks columns left to right, adding a margin before and after each cell. With
            // margins of 2 and 3 and a 32 by 30 cell, the first cell sits at gridPos plus (2, 3),
            // and columns and rows step by 36 pixels.
            for (int x = 0; x < this.numColumns; x++)
            {
                cell.X += this.cellMargin.X;
                for (int y = 0; y < this.numRows; y++)
                {
                    cell.Y += this.cellMargin.Y;
                    
                    endOrigin.X = cell.X;
                    endOrigin.Y = cell.Y;
                    endOrigin.Width = endScoreDim.X;
                    endOrigin.Height = endScoreDim.Y;
                    this.endOrigins[x, y] = endOrigin;
 
                    // Team names and totals are placed once per row, lined up with the first
                    // column's cells.
                    if (x == 0)
                    {

                        Vector2 teamSize = teamNameFont.MeasureString(teams[y].GetSkipName());

                        // The name ends 20 pixels left of the first cell and is pushed down by the
                        // cell padding so it lines up with the digit.
                        teamOrigin.X = endOrigin.X - (int)Math.Ceiling(teamSize.X) - 20;
                        teamOrigin.Y = endOrigin.Y + this.cellPadding.Y;
                        teamOrigin.Width = (int)Math.Ceiling(teamSize.X);
                        teamOrigin.Height = (int)Math.Ceiling(teamSize.Y);
                        this.teamOrigins[y] = teamOrigin;
 
                        // Totals sit just right of the capture's right edge, in a cell the same
                        // size as an end cell.
                        scoreOrigin.X = this.capturePosition.X + this.capturePosition.Width;
                        scoreOrigin.Y = endOrigin.Y;
                        scoreOrigin.Width = endOrigin.Width;
                        scoreOrigin.Height = endOrigin.Height;
                        this.scoreOrigins[y] = scoreOrigin;
                    }
 
                    cell.Y += (endScoreDim.Y + this.cellMargin.Y);
                }
                cell.X += (endScoreDim.X + this.cellMargin.X);
                // Y goes back to the grid top so the next column starts again from the first row.
                cell.Y = gridPos.Y;
            }
 
            this.labelContinue = new ImageLabel();
            this.labelContinue.SpriteBatch = spriteBatch;
            this.labelContinue.Text = Resources.Results_Continue;
            this.labelContinue.Image = Game.Content.Load<Texture2D>("button-A");
            this.labelContinue.Spacing = 5;
            this.labelContinue.Style.Visibility = 1;
            this.labelContinue.Style.Font = Game.Content.Load<SpriteFont>("Fonts/information");
            this.labelContinue.Style.ForeColor = Color.White;
            this.labelContinue.Style.Margin = new Vector4(0, 0, 15, 0);
            this.labelContinue.PerformLayout();
            // The label's measured width and height from PerformLayout anchor it to the
            // bottom-right corner of the title-safe area.
            this.labelContinue.Position = new Vector2(
                titleSafe.X + titleSafe.Width - this.labelContinue.Style.Width.GetValueOrDefault(),
                titleSafe.Y + titleSafe.Height - this.labelContinue.Style.Height.GetValueOrDefault());
 
            this.fontHeading = this.Game.Content.Load<SpriteFont>("Fonts/heading");
            this.titleMatch = string.Empty;
            switch (this.ScreenManager.MatchManager.MatchType)
            {
                case MatchType.Traditional:
                    this.titleMatch = Resources.Menu_Main_Traditional;
                    break;
                case MatchType.Skins:
                    this.titleMatch = Resources.Menu_Main_Skins;
                    break;
                case MatchType.Targets:
                    this.titleMatch = Resources.Menu_Main_Targets;
                    break;
            }
            this.titleMatchPosition = new Vector2(titleSafe.X, titleSafe.Y);
 
            // Session types other than SystemLink and PlayerMatch keep the local label, as does
            // having no session.
            this.titleNetwork = Resources.Menu_Network_Local;
            if (this.ScreenManager.NetworkSession != null)
            {
                switch (this.ScreenManager.NetworkSession.SessionType)
                {
                    case Microsoft.Xna.Framework.Net.NetworkSessionType.SystemLink:
                        this.titleNetwork = Resources.Menu_Network_SystemLink;
                        break;
                    case Microsoft.Xna.Framework.Net.NetworkSessionType.PlayerMatch:
                        this.titleNetwork = Resources.Menu_Network_Live;
                        break;
                }
            }
            this.titleNetworkPosition =
                new Vector2(this.titleMatchPosition.X,
                this.titleMatchPosition.Y + this.fontHeading.MeasureString(this.titleMatch).Y - 5);
        }
 
        public override void HandleInput(GameTime gameTime, InputManager input)
        {
            this.labelContinue.Update(gameTime);
 
            PlayerIndex playerIndex;
            // Only the primary player can leave the screen; the index that pressed A is passed on
            // to DisposeMatch.
            if (input.IsA(this.ScreenManager.PrimaryPlayer.PlayerIndex, out playerIndex))
            {
                this.ScreenManager.DisposeMatch(playerIndex);
            }
 
            int previousIndex = this.currentIndex;
 
            // Any player can step between ends. The index is clamped to the range 0 to
            // endColumnCount - 1.
            if (input.IsRight(null, out playerIndex))
            {
                this.currentIndex = Math.Min(this.currentIndex + 1, this.endColumnCount - 1);
            }
            else if (input.IsLeft(null, out playerIndex))
            {
                this.currentIndex = Math.Max(this.currentIndex - 1, 0);
            }
 
            // The sound plays only when the index really changed, so pressing against either end
            // of the range is silent.
            if (previousIndex != this.currentIndex)
            {
                this.navigationSound.Play();
            }
        }
 
        public override void Draw(GameTime gameTime)
        {
            this.ScreenManager.GraphicsDevice.Clear(Color.Black);
            // Background pass: sky fill, two faint rotating ray textures scaled by 2.5 about the
            // screen centre, and a halo.
            this.spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            
            this.spriteBatch.Draw(this.blank, this.fullScreen, this.skyColor);
            
            this.spriteBatch.Draw(this.raysLarge,
                this.screenCenter, null, this.opaque16, this.raysLargeRotation, this.raysLargeCenter,
                2.5f, SpriteEffects.None, 0);
            this.spriteBatch.Draw(this.raysSmall,
                this.screenCenter, null, this.opaque8, this.raysSmallRotation, this.raysSmallCenter,
                2.5f, SpriteEffects.None, 0);
            
            this.spriteBatch.Draw(this.halo, this.fullScreen, Color.White.WithAlpha(0.15f));
            // The batch is ended before the bloom component draws, so the background is already
            // drawn when bloom runs.
            this.spriteBatch.End();
            
            this.bloomComponent.Draw(gameTime);
 
            // Foreground pass, drawn after bloom: trees, team names, the grid, totals and titles.
            this.spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            this.spriteBatch.Draw(this.trees,
                this.screenCenter, null, Color.White, 0, this.treeCenter, 1,
                SpriteEffects.None, 0);
            
            Team team;
            EndData endData;
            Rectangle rect;
            Vector2 indicatorPosition = new Vector2();
 
            for (int i = 0; i < this.teamOrigins.Length; i++)
            {
                team = this.teams[i];
                rect = this.teamOrigins[i];
                Vector2 pos = new Vector2();
                pos.X = rect.X;
                pos.Y = rect.Y;
                this.spriteBatch.DrawString(this.teamNameFont, team.GetSkipName(), pos, team.Color);
            }
 
            for (int y = 0; y < numRows; y++)
            {
                team = this.teams[y];
                for (int x = 0; x < numColumns; x++)
                {
                    rect = this.endOrigins[x, y];
                    endData = data[x];
 
                    // The selected column gets a brighter cell background, at alpha 0.25 against
                    // 0.15.
                    DrawingHelper.DrawRectangle(rect, Color.White.WithAlpha(x == this.currentIndex ? 0.25f : 0.15f), this.corner, this.blank, this.spriteBatch);
 
                    Vector2 pos = new Vector2();
                    pos.X = rect.X + this.cellPadding.X;
                    pos.Y = rect.Y + this.cellPadding.Y;
                    // The score digit uses the team's colour only for the scoring team in the
                    // selected column; the scoring team elsewhere is white, and every other team
                    // is light gray.
                    this.spriteBatch.DrawString(this.endScoreFont, endData.Score[team].ToString(),
                        pos, endData.ScoringTeam == team ? (x == this.currentIndex ? team.Color : Color.White) : Color.LightGray);
 
                    // The indicator is centred over the selected column's top cell and overlaps it
                    // by 3 pixels; its position is kept for drawing after the capture.
                    if (y == 0 && x == this.currentIndex)
                    {
                        indicatorPosition.X = rect.X + rect.Width / 2 - this.endIndicator.Width / 2;
                        indicatorPosition.Y = rect.Y - this.endIndicator.Height + 3;
                    }
                }
            }
 
            for (int i = 0; i < this.scoreOrigins.Length; i++)
            {
                team = this.teams[i];
                rect = this.scoreOrigins[i];
 
                Vector2 pos = new Vector2();
                pos.X = rect.X + this.cellPadding.X;
                pos.Y = rect.Y + this.cellPadding.Y;
                // Totals come from the match-wide score, not from any one end.
                this.spriteBatch.DrawString(this.endScoreFont, matchManager.Score[team].ToString(),
                    pos, team.Color);
            }
 
            this.spriteBatch.DrawString(
                this.fontHeading, this.titleMatch, this.titleMatchPosition, Color.White);
            this.spriteBatch.DrawString(
                this.ScreenManager.DefaultFont, this.titleNetwork, this.titleNetworkPosition, Color.LightGray);
 
            this.labelContinue.Draw(gameTime);
 
            if (currentIndex >= 0)
            {
                endData = data[this.currentIndex];
 
                int gap = 3;
                // A black frame 3 pixels wider on every side is drawn behind the capture.
                Rectangle border = this.capturePosition;
                border.X -= gap;
                border.Y -= gap;
                border.Width += gap * 2;
                border.Height += gap * 2;
                
                this.spriteBatch.Draw(this.blank, border, Color.Black);
 
                this.spriteBatch.End();
                // The batch is restarted with opaque blending just for the capture, then switched
                // back to non-premultiplied blending for the overlays drawn on top of it.
                this.spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque);
                this.spriteBatch.Draw(endData.Capture, this.capturePosition, Color.White);
                this.spriteBatch.End();
                this.spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
                this.spriteBatch.Draw(this.endIndicator, indicatorPosition, Color.White);
 
                Vector2 pos = new Vector2();
                pos.X = this.capturePosition.X + 5;
                pos.Y = this.capturePosition.Y;
                this.spriteBatch.DrawString(
                    this.ScreenManager.DefaultFont, endData.EndSummary, pos, Color.Black);
                // Subtracting the measured width right-aligns the scoring summary at
                // summaryPosition.X.
                pos.X = this.summaryPosition.X - this.summaryFont.MeasureString(endData.ScoringSummary).X;
                pos.Y = this.summaryPosition.Y;
                this.spriteBatch.DrawString(this.summaryFont, endData.ScoringSummary, pos, Color.Black);
            }
 
            this.spriteBatch.End();
            this.raysLargeRotation -= 0.0015f;
            this.raysSmallRotation -= 0.004f;
 
            // The transition overlay is drawn last, above everything else, while the screen is
            // still fading in.
            if (this.TransitionPosition > 0)
            {
                this.ScreenManager.DrawTransition(this.TransitionPosition);
            }
 
        }

        /// <summary>
        /// Sorts a copy of the teams by total score, highest first, since right is compared against
        /// left. For totals A 3 and B 5 the result is B, A. List.Sort is not stable, so teams with
        /// equal scores may come out in any order.
        /// </summary>
        private Team[] GetSortedTeams()
        {
            List<Team> teams = new List<Team>(matchManager.Teams);

            Result score = matchManager.Score;
            teams.Sort(delegate(Team left, Team right)
            {
                return score.GetScore(right).CompareTo(score.GetScore(left));
            });

            return teams.ToArray();
        }
        #endregion
    }
}
