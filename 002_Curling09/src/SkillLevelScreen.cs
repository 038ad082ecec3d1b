/*
 * Popup screen that dims the display and shows a skill level chooser dialog. Most appearance
 * properties forward straight to the dialog. The button texts and the title are copied into it
 * during LoadContent, so they must be set before then. Choosing a level raises SkillLevelSelected
 * and exits, while pressing B exits without raising it. The dialog is updated from HandleInput and
 * drawn inside this screen's sprite batch.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Curling09;
using dadooGames.UI;
using Curling09.AI;

namespace Curling09
{
    class SkillLevelScreen : GameScreen
    {
        SpriteBatch spriteBatch;
        Rectangle fullScreen;

        #region properties

        /// <summary>
        /// Forwarded to the dialog, so it can be read in a SkillLevelSelected handler to learn the
        /// choice.
        /// </summary>
        public SkillLevel SkillLevel
        {
            get { return dialog.SkillLevel; }
            set { dialog.SkillLevel = value; }
        }

        public SkillLevel? InitialSkillLevel
        {
            get { return dialog.InitialSkillLevel; }
            set { dialog.InitialSkillLevel = value; }
        }

        public event EventHandler SkillLevelSelected;

        /// <summary>
        /// Alpha of the black overlay drawn across the whole viewport behind the dialog; 0.85 by
        /// default.
        /// </summary>
        public float OverlayTransparency { get; set; }

        public Color BackColor { get { return dialog.BackColor; } set { dialog.BackColor = value; } }
        public string SelectText { get; set; }
        public string CancelText { get; set; }
        public string Title { get; set; }

        #endregion

        public SkillLevelScreen()
        {
            IsPopup = true;
            OverlayTransparency = 0.85f;
            SelectText = Resources.Menu_Select;
            CancelText = Resources.Confirm_Cancel;
            Title = Resources.SkillLevel_Title;

            // Created in the constructor rather than in LoadContent, so the forwarding properties
            // work as soon as the screen exists.
            dialog = new SkillLevelDialog();
            dialog.BackColor = DrawingHelper.Blue;
        }

        SkillLevelDialog dialog;

        public override void LoadContent()
        {
            ContentManager cm = ScreenManager.Game.Content;
            Rectangle titleSafeArea = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;
            spriteBatch = new SpriteBatch(ScreenManager.GraphicsDevice);

            // The overlay rectangle spans the full viewport, not just the title-safe area.
            fullScreen.X = 0;
            fullScreen.Y = 0;
            fullScreen.Width = Game.GraphicsDevice.Viewport.Width;
            fullScreen.Height = Game.GraphicsDevice.Viewport.Height;

            ImageLabel labelSelect = new ImageLabel();
            labelSelect.SpriteBatch = spriteBatch;
            labelSelect.Image = Game.Content.Load<Texture2D>("button-A");
            labelSelect.Text = SelectText;
            labelSelect.Spacing = 5;
            labelSelect.SpriteBatch = spriteBatch;
            labelSelect.Style.ForeColor = Color.White;
            labelSelect.Style.Font = ScreenManager.DefaultFont;
            labelSelect.Style.Margin = new Vector4(0, 0, 15, 0);

            ImageLabel labelCancel = new ImageLabel();
            labelCancel.SpriteBatch = spriteBatch;
            labelCancel.Image = Game.Content.Load<Texture2D>("button-B");
            labelCancel.Text = CancelText;
            labelCancel.Spacing = 5;
            labelCancel.SpriteBatch = spriteBatch;
            labelCancel.Style.ForeColor = Color.White;
            labelCancel.Style.Font = ScreenManager.DefaultFont;


            // Controller is copied from ControllingPlayer at load time, so ControllingPlayer
            // should be set before the screen loads.
            dialog.Controller = ControllingPlayer;
            dialog.GraphicsDevice = Game.GraphicsDevice;
            dialog.TitleColor = Color.White;
            dialog.SpriteBatch = spriteBatch;
            dialog.RightAlignLabels = true;
            dialog.Corner = Game.Content.Load<Texture2D>("corner-15x15");
            dialog.Blank = Game.Content.Load<Texture2D>("blank");
            dialog.Style.Visibility = 1;

            dialog.Style.Font = ScreenManager.DefaultFont;
            dialog.Style.Padding = new Vector4(15);
            dialog.Style.ForeColor = Color.White;
            dialog.Spacing = 15;
            dialog.Title = Title;
            dialog.SelectLabel = labelSelect;
            dialog.CancelLabel = labelCancel;
            // Sized from the title-safe area with integer division: a 1200 by 600 area gives a
            // dialog 400 wide and 300 high.
            dialog.Style.Height = titleSafeArea.Height / 2;
            dialog.Style.Width = titleSafeArea.Width / 3;
            dialog.Content = Game.Content;
            // Initialize runs before PerformLayout, once every style, label and texture above is
            // in place.
            dialog.Initialize();
            dialog.PerformLayout();

            dialog.NavigateSoundEffect = Game.Content.Load<SoundEffect>("Sounds/Menu/navigate");

            // Subscribers run before Exit. With the zero off-transition set in GameScreen, Exit
            // then removes the screen at once.
            dialog.SkillLevelSelected += (o, e) =>
            {
                if (SkillLevelSelected != null)
                {
                    SkillLevelSelected(this, EventArgs.Empty);
                }
                Exit();
            };
        }

        public override void HandleInput(GameTime gameTime, InputManager input)
        {
            PlayerIndex pi;
            // The dialog only advances while this screen receives input, because its Update is
            // called from here rather than from Update.
            dialog.Update(gameTime);
            if (input.IsB(ControllingPlayer, out pi)) Exit();
        }

        public override void Draw(GameTime gameTime)
        {
            // The overlay and the dialog share one deferred batch, so the dialog draws over the
            // dimming rectangle in call order.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            spriteBatch.Draw(ScreenManager.Blank, fullScreen, Color.Black.WithAlpha(OverlayTransparency));
            dialog.Draw(gameTime);
            spriteBatch.End();
        }
    }
}
