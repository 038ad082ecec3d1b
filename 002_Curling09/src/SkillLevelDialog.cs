/*
 * Wraps a SkillLevelMenu in a content dialog, passing position, width, drawing and updating
 * through to the menu. Activating a menu item raises SkillLevelSelected, and changing the
 * selection plays NavigateSoundEffect when one is set. LoadContent configures the menu's input,
 * content, styles and events, then picks the starting level: InitialSkillLevel if set, otherwise
 * the primary player's default, otherwise Intermediate. SkillLevel reads and writes the menu
 * directly, so the chosen level is whatever the menu holds when the event fires.
 */
using System;
using dadooGames.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Curling09.AI;

namespace Curling09
{
    public class SkillLevelDialog : ContentDialogBase
    {
        public event EventHandler SkillLevelSelected;

        private SkillLevelMenu menu;

        /// <summary>
        /// Gets or sets the selected skill level
        /// </summary>
        public SkillLevel SkillLevel
        {
            get { return menu.SkillLevel; }
            set { menu.SkillLevel = value; }
        }

        /// <summary>
        /// Gets or sets the skill level to select initially
        /// </summary>
        /// <remarks>
        /// If not defined, the dialog defaults to the player's default skill level
        /// </remarks>
        public SkillLevel? InitialSkillLevel { get; set; }

        public ImageLabel SelectLabel { get; set; }
        public ImageLabel CancelLabel { get; set; }
        public SoundEffect NavigateSoundEffect { get; set; }

        public SkillLevelDialog()
            :base()
        {
            menu = new SkillLevelMenu();
        }

        public override void LoadContent()
        {
            menu.Enabled = true;
            // The menu's input manager, content, controller and sprite batch are assigned before
            // the menu loads its own content.
            menu.InputManager = ScreenManager.Current.InputManager;
			menu.Content = Content;
            menu.Controller = Controller;
            menu.SpriteBatch = SpriteBatch;
            menu.Style.Visibility = 1;
            menu.ItemStyle.Visibility = 1;
            // Plain and selected items share the font and padding and differ only in color, so
            // selection does not change item sizes.
            menu.ItemStyle.Font = Content.Load<SpriteFont>("Fonts/information");
            menu.ItemStyle.ForeColor = Color.White;
            menu.ItemStyle.Padding = new Vector4(15, 5, 15, 5);
            menu.SelectedItemStyle.Visibility = 1;
            menu.SelectedItemStyle.Font = Content.Load<SpriteFont>("Fonts/information");
            menu.SelectedItemStyle.ForeColor = DrawingHelper.Blue;
            menu.SelectedItemStyle.Padding = new Vector4(15, 5, 15, 5);
            menu.Activated += new MenuItemEventHandler<string>(menu_Activated);
            menu.LoadContent();
            menu.SelectionChanged += new MenuItemEventHandler<string>(OnNavigate);

            if (InitialSkillLevel != null)
                SkillLevel = InitialSkillLevel.Value;
            else
                SkillLevel = ScreenManager.Current.PrimaryPlayer.Options.DefaultSkillLevel ?? Curling09.AI.SkillLevel.Intermediate;
        }

        void menu_Activated(MenuBase<string> src, MenuItem<string> item)
        {
            if (SkillLevelSelected != null)
                SkillLevelSelected(this, EventArgs.Empty);
        }
        
        private void OnNavigate(MenuBase<string> src, MenuItem<string> item)
        {
            if (NavigateSoundEffect != null)
                NavigateSoundEffect.Play();
        }

        protected override void SetContentPosition(Vector2 contentPosition)
        {
            menu.Position = contentPosition;
        }

        protected override float SetMaximumContentWidth(float width)
        {
            menu.ClearLayout();
            menu.Style.Width = (int)System.Math.Ceiling(width);
			// Clears the previous layout, sets the width rounded up (300.2 becomes 301), and
			// returns the laid-out height adjusted by the style's Y and W margin values.
			return menu.PerformLayout().Y + menu.Style.Margin.Y - menu.Style.Margin.W;
        }

        protected override void DrawContent(GameTime gameTime)
        {
            menu.Draw(gameTime);
        }

        public override void PerformLayout()
        {
            // Labels are rebuilt on every layout, so they are never added twice and label changes
            // take effect on the next layout.
            Labels.Clear();
            if (SelectLabel != null)
                Labels.Add(SelectLabel);
            if (CancelLabel != null)
                Labels.Add(CancelLabel);
            base.PerformLayout();
        }

        public override void Update(GameTime gameTime)
        {
            // Only the menu is updated here; it handles its own input.
            menu.Update(gameTime);
        }
    }
}
