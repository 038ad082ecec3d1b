/*
 * Shows a three-tab dialog of awards, medals and general stats that share one content area, with
 * selectedTab deciding which table Update feeds and DrawContent draws. A, X and Y switch to
 * awards, medals and stats, changing the title and playing ChangeTabSoundEffect. Choosing a cell
 * in the award or medal table fills the name, description and status labels to its right through
 * SelectedCellChanged handlers. SetMaximumContentWidth lays out the tables and sizes the labels,
 * and SetContentPosition reads those sizes to place the labels. PerformLayout lines the tab labels
 * up to the left of CancelLabel.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using dadooGames;
using dadooGames.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using dadooGames.Awards;
using Microsoft.Xna.Framework.GamerServices;
#endregion

namespace Curling09
{
    public class StatsDialog : ContentDialogBase
    {
        #region Fields
        /// <summary>
        /// Gap used around the stats table, between each table and its side labels, and between
        /// label rows.
        /// </summary>
        const int PADDING = 15;

        GameStatsTable statsTable;
        AwardTable awardTable;
        MultilineLabel awardName, awardDescription, awardStatus;
        MedalTable medalTable;
        MultilineLabel medalName, medalDescription;
        
        string titleAwards;
        string titleMedals;
        string titleStats;
                
        /// <summary>
        /// Active tab: 0 awards, 1 medals, 2 stats. It starts at 0 to match the awards title set in
        /// LoadContent, and only these three values are ever assigned.
        /// </summary>
        int selectedTab;
        #endregion

        #region Properties
        public ImageLabel CancelLabel { get; set; }
        public ImageLabel AwardsLabel { get; set; }
        public ImageLabel MedalsLabel { get; set; }
        public ImageLabel StatsLabel { get; set; }
        /// <summary>
        /// Reads the award table's sound but writes both tables, so one assignment sets the
        /// navigation sound for awards and medals alike.
        /// </summary>
        public SoundEffect NavigateSoundEffect
        {
            get
            {
                return awardTable.NavigateSoundEffect;
            }
            set
            {
                awardTable.NavigateSoundEffect = value;
                medalTable.NavigateSoundEffect = value;
            }
        }
        public InputManager InputManager { get; set; }
        public SoundEffect ChangeTabSoundEffect { get; set; }
        #endregion
        /// <summary>
        /// Initializes a new instance of StatsDialog
        /// </summary>
        public StatsDialog()
        {
            awardTable = new AwardTable(4, 3);
            medalTable = new MedalTable(4, 5);
            statsTable = new GameStatsTable();
            // set titles
            if (!ScreenManager.Current.PrimaryPlayer.IsDefault)
            {
                // When the primary player is not the default one, each title is prefixed with the
                // gamertag and a separator. The three titles are built once here and swapped in by
                // Update on tab changes.
                titleAwards = ScreenManager.Current.PrimaryPlayer.Gamer.Gamertag + Resources.Stats_Separator + Resources.Stats_Awards;
                titleMedals = ScreenManager.Current.PrimaryPlayer.Gamer.Gamertag + Resources.Stats_Separator + Resources.Stats_Medals;
                titleStats = ScreenManager.Current.PrimaryPlayer.Gamer.Gamertag + Resources.Stats_Separator +Resources.Stats_General;
            }
            else
            {
                titleAwards = Resources.Stats_Awards;
                titleMedals = Resources.Stats_Medals;
                titleStats = Resources.Stats_General;
            }
        }


        /// <summary>
        /// Load game content
        /// </summary>
        public override void LoadContent()
        {
            #region general stats
            // The stats table is display-only: it stays disabled, gets no InputManager, and Update
            // never calls its Update, unlike the award and medal tables.
            statsTable.Enabled = false;
            statsTable.Content = Content;
            statsTable.SpriteBatch = SpriteBatch;
            statsTable.Style.Visibility = 1;
            statsTable.CellSpacing = 6;
            statsTable.Style.Margin = new Vector4(PADDING);
            statsTable.Style.Padding = new Vector4(0f, 0f, PADDING, 0f);
            statsTable.Style.ForeColor = Color.White;
            statsTable.Style.Font = Content.Load<SpriteFont>("Fonts/information");
            
            // initialize
            statsTable.Initialize();
            #endregion

            // initialize the labels for awards
            awardName = new MultilineLabel();
            awardName.Font = Content.Load<SpriteFont>("Fonts/larger");
            awardName.ForeColor = Color.White;

            awardDescription = new MultilineLabel();
            awardDescription.Font = Content.Load<SpriteFont>("Fonts/information");
            awardDescription.ForeColor = Color.White;

            awardStatus = new MultilineLabel();
            awardStatus.Font = Content.Load<SpriteFont>("Fonts/information");
            awardStatus.ForeColor = Color.White;

            // initialize the awards table
            awardTable.Enabled = true;
            // Award and medal tables take input from the screen manager's InputManager, not the
            // dialog's own InputManager property that Update uses for tab switching.
            awardTable.InputManager = ScreenManager.Current.InputManager;
            awardTable.AllowInputWrap = true;
            awardTable.Content = Content;
            awardTable.SpriteBatch = SpriteBatch;
            awardTable.Style.Visibility = 1;
            awardTable.CellSpacing = 5;
            awardTable.CellPadding = 5;
            awardTable.Style.Padding = new Vector4(5);
            awardTable.Initialize();
            // The handler refills the award labels whenever the award table's selected cell
            // changes.
            awardTable.SelectedCellChanged += new TableCellEventHandler<AwardProgress>(awardTable_SelectedCellChanged);

            // initialize the labels for medals
            medalName = new MultilineLabel();
            medalName.Font = Content.Load<SpriteFont>("Fonts/larger");
            medalName.ForeColor = Color.White;

            medalDescription = new MultilineLabel();
            medalDescription.Font = Content.Load<SpriteFont>("Fonts/information");
            medalDescription.ForeColor = Color.White;

            // initialize the medals table
            medalTable.Enabled = true;
            medalTable.InputManager = ScreenManager.Current.InputManager;
            medalTable.AllowInputWrap = true;
            medalTable.Content = Content;
            medalTable.SpriteBatch = SpriteBatch;
            medalTable.Style.Visibility = 1;
            medalTable.CellSpacing = 5;
            medalTable.CellPadding = 5;
            medalTable.Style.Padding = new Vector4(5);
            medalTable.Initialize();
            medalTable.Style.Font = Content.Load<SpriteFont>("Fonts/information");
            medalTable.SelectedCellChanged += new TableCellEventHandler<MedalEntry>(medalTable_SelectedCellChanged);

            // awards intially displayed
            Title = titleAwards;
        }

        void medalTable_SelectedCellChanged(TableBase<MedalEntry> table, MedalEntry cellContent)
        {
            // Name and description come from MedalResourceManager, keyed by the cell's Medal;
            // medals have no status line.
            medalName.Text = MedalResourceManager.GetName(cellContent.Medal);
            medalDescription.Text = MedalResourceManager.GetDescription(cellContent.Medal);
        }

        void awardTable_SelectedCellChanged(TableBase<AwardProgress> table, AwardProgress cellContent)
        {
            // A null cell leaves the three award labels showing their previous text.
            if (cellContent != null)
            {
                Award award = ScreenManager.Current.AwardManager.ByID(cellContent.AwardID);
                awardName.Text = award.Name;
                awardDescription.Text = award.Description;
                // A locked award shows the locked text; an unlocked one shows the awarded text, a
                // space, and the short form of its unlock date.
                string status = cellContent.Unlocked == null ?
                                    Resources.AwardLocked :
                                    Resources.Awarded + Resources.Space + cellContent.Unlocked.Value.ToShortDateString();
                // Locked awards with a goal other than 1 also show progress: Progress 3 with Goal
                // 10 appends " (3/10)", while an award with Goal 1 never gets the suffix.
                if (award.Goal != 1 && cellContent.Unlocked == null)
                    status += " ("+cellContent.Progress+ "/" + award.Goal+ ")";
                awardStatus.Text = status;
            }
        }

        protected override void SetContentPosition(Vector2 contentPosition)
        {
            // All three tables share one origin; DrawContent draws only the selected tab's table,
            // so they never appear together.
            awardTable.Position = contentPosition;
            medalTable.Position = contentPosition;
            statsTable.Position = contentPosition;

            Vector2 position = new Vector2();
            // Labels start right of the award table's full width: with the table at X 100, margins
            // 5 and 5 and content width 400, X is 100 + 5 + 400 + 5 + 15 = 525.
            position.X = awardTable.Position.X + awardTable.Style.Margin.X + awardTable.ContentSize.X + awardTable.Style.Margin.Z + PADDING;
            // The name label's top lines up with the table content, offset down by CellSpacing;
            // the description sits one name height plus PADDING lower.
            position.Y = awardTable.Position.Y + awardTable.Style.Margin.Y + awardTable.CellSpacing;
            awardName.Position = position;
            position.Y += awardName.ContentHeight + PADDING;
            awardDescription.Position = position;
            // The status label is anchored to the bottom: a content bottom at 400 with a label
            // height of 20 puts it at 400 - 40 = 360.
            position.Y = awardTable.Position.Y + awardTable.Style.Margin.Y + awardTable.ContentSize.Y
                            - awardStatus.ContentHeight * 2f;
            awardStatus.Position = position;

            // Medal labels follow the same rule relative to the medal table, without a status
            // label.
            position = new Vector2();
            position.X = medalTable.Position.X + medalTable.Style.Margin.X + medalTable.ContentSize.X + medalTable.Style.Margin.Z + PADDING;
            position.Y = medalTable.Position.Y + medalTable.Style.Margin.Y + medalTable.CellSpacing;
            medalName.Position = position;
            position.Y += medalName.ContentHeight + PADDING;
            medalDescription.Position = position;            
        }

        protected override float SetMaximumContentWidth(float width)
        {
            // lay out all contents
            awardTable.PerformLayout();
            medalTable.PerformLayout();
            statsTable.PerformLayout();
            // Tables are laid out first because each label width is the dialog width minus the
            // table's horizontal extent and PADDING: width 900, content width 500 and margins 0
            // leave 900 - 500 - 15 = 385.
            awardName.Dimensions = new Vector2(width - awardTable.Style.Margin.X - awardTable.ContentSize.X - 
                                                awardTable.Style.Margin.Z - PADDING, 0f);
            awardDescription.Dimensions = awardName.Dimensions;
            awardStatus.Dimensions = awardName.Dimensions;
            medalName.Dimensions = new Vector2(width - medalTable.Style.Margin.X - medalTable.ContentSize.X - 
                                                medalTable.Style.Margin.Z - PADDING, 0f);
            medalDescription.Dimensions = medalName.Dimensions;
            awardTable.ClearSelection();
            medalTable.ClearSelection();
            // The content height comes from the award table alone, margins included; the medal and
            // stats table sizes play no part in it.
            return awardTable.Style.Margin.Y + awardTable.ContentSize.Y + awardTable.Style.Margin.W;
        }

        protected override void DrawContent(GameTime gameTime)
        {
            // draw contents for the selected tab
            switch (selectedTab)
            {
                case 0:
                    // awards
                    awardTable.Draw(gameTime);
                    awardName.Draw(SpriteBatch);
                    awardDescription.Draw(SpriteBatch);
                    awardStatus.Draw(SpriteBatch);
                    break;
                case 1:
                    // medals
                    medalTable.Draw(gameTime);
                    medalName.Draw(SpriteBatch);
                    medalDescription.Draw(SpriteBatch);
                    break;
                case 2:
                    // stats 
                    statsTable.Draw(gameTime);                    
                    break;
            }

            // draw labels
            AwardsLabel.Draw(gameTime);
            MedalsLabel.Draw(gameTime);
            StatsLabel.Draw(gameTime);
        }

        public override void PerformLayout()
        {
            // reset labels
            Labels.Clear();
            // Only CancelLabel goes into the base class's Labels, so base.PerformLayout positions
            // it; the three tab labels are laid out and placed by hand against it afterwards.
            Labels.Add(CancelLabel);
            
            base.PerformLayout();
            StatsLabel.PerformLayout();
            AwardsLabel.PerformLayout();
            MedalsLabel.PerformLayout();

            Vector2 currentPosition = CancelLabel.Position;
            // Tab labels are stacked leftward from CancelLabel: with it at X 800 and each label
            // 120 wide, Stats lands at 680, Medals at 560 and Awards at 440. A label with no Width
            // set counts as 0 and shares the previous X.
            currentPosition.X -= StatsLabel.Style.Width.GetValueOrDefault();
            StatsLabel.Position = currentPosition;

            currentPosition.X -= MedalsLabel.Style.Width.GetValueOrDefault();
            MedalsLabel.Position = currentPosition;

            currentPosition.X -= AwardsLabel.Style.Width.GetValueOrDefault();
            AwardsLabel.Position = currentPosition;
        }

        public override void Update(GameTime gameTime)
        {
            PlayerIndex controllingPlayer;
            
            // awards
            if (selectedTab == 0)
            {
                // Only the active tab's table is updated, so only it reacts to navigation; the
                // stats tab has no table to update.
                awardTable.Update(gameTime);

                // stats
                if (InputManager.IsY(Controller, out controllingPlayer))
                {
                    // Both button checks run in the same Update, so if both register together the
                    // later check decides the tab: here X (medals) wins over Y.
                    this.Title = titleStats;
                    selectedTab = 2;
                    if (ChangeTabSoundEffect != null)
                        ChangeTabSoundEffect.Play();
                }
                // medals
                if (InputManager.IsX(Controller, out controllingPlayer))
                {
                    // With no ChangeTabSoundEffect set the tab still changes, just silently.
                    this.Title = titleMedals;
                    selectedTab = 1;
                    if (ChangeTabSoundEffect != null)
                        ChangeTabSoundEffect.Play();
                }
            }
            // medals
            else if (selectedTab == 1)
            {
                medalTable.Update(gameTime);

                // awards
                if (InputManager.IsA(Controller, out controllingPlayer))
                {
                    // From medals, A returns to awards, and Y, checked later, goes to stats.
                    this.Title = titleAwards;
                    selectedTab = 0;
                    if (ChangeTabSoundEffect != null)
                        ChangeTabSoundEffect.Play();
                }
                // stats
                if (InputManager.IsY(Controller, out controllingPlayer))
                {
                    this.Title = titleStats;
                    selectedTab = 2;
                    if (ChangeTabSoundEffect != null)
                        ChangeTabSoundEffect.Play();
                }
            }
            // stats
            else if (selectedTab==2)
            {
                // awards
                if (InputManager.IsA(Controller, out controllingPlayer))
                {
                    // From stats, A goes to awards and X, checked later, to medals.
                    this.Title = titleAwards;
                    selectedTab = 0;
                    if (ChangeTabSoundEffect != null)
                        ChangeTabSoundEffect.Play();
                }
                // medals
                if (InputManager.IsX(Controller, out controllingPlayer))
                {
                    this.Title = titleMedals;
                    selectedTab = 1;
                    if (ChangeTabSoundEffect != null)
                        ChangeTabSoundEffect.Play();
                }
            }
                
        }
    }
}
