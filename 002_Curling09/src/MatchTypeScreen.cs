/*
 * Shows a popup over a darkened screen where the controlling player picks a match type through a
 * MatchTypeDialog, and reports the choice through MatchTypeSelected. The constructor creates the
 * dialog right away, so the MatchType, InitialMatchType and BackColor pass-through properties can
 * be set before LoadContent runs. LoadContent builds the select and cancel button labels, sizes
 * and lays out the dialog, and hooks the dialog's selection event so that it raises this screen's
 * event and closes the screen. Each input tick updates the dialog and closes the screen on B. Draw
 * paints a black overlay and then the dialog inside one sprite batch.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using dadooGames;
using dadooGames.UI;
using Microsoft.Xna.Framework.Input;

namespace Curling09
{
    class MatchTypeScreen : GameScreen
    {
        private SpriteBatch spriteBatch;
        private Rectangle fullScreen;
        private MatchTypeDialog dialog;

        /// <summary>
        /// Forwards straight to the dialog, which exists from construction on, so callers may read
        /// or set it before LoadContent; subscribers to MatchTypeSelected read the chosen value
        /// here.
        /// </summary>
        public MatchType MatchType
        {
            get { return dialog.MatchType; }
            set { dialog.MatchType = value; }
        }

        public MatchType? InitialMatchType
        {
            get { return dialog.InitialMatchType; }
            set { dialog.InitialMatchType = value; }
        }

        /// <summary>
        /// Alpha of the black full-screen overlay, from 0 to 1, read on every Draw; the constructor
        /// starts it at 0.85.
        /// </summary>
        public float OverlayTransparency { get; set; }

        #region Dialog Properties
        public Color BackColor
        {
            get { return dialog.BackColor; }
            set { dialog.BackColor = value; }
        }

        /// <summary>
        /// These three texts are copied into the labels and the dialog title only in LoadContent,
        /// so they must be set before content loads; later changes do not reach the display.
        /// </summary>
        public string SelectText { get; set; }
        public string CancelText { get; set; }
        public string Title { get; set; }
        #endregion

        public event EventHandler MatchTypeSelected;

        public MatchTypeScreen()
        {
            this.IsPopup = true;
            this.OverlayTransparency = 0.85f;
            this.SelectText = Resources.Menu_Select;
            this.CancelText = Resources.Confirm_Cancel;
            this.Title = Resources.MatchType_Title;

            dialog = new MatchTypeDialog();
            dialog.BackColor = DrawingHelper.Blue;
        }

        #region Initialization
        public override void LoadContent()
        {
            ContentManager content = this.ScreenManager.Game.Content;

            Rectangle safeArea = this.ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;

            this.spriteBatch = new SpriteBatch(this.ScreenManager.GraphicsDevice);

            // Covers the whole viewport rather than the title-safe area, so the overlay also
            // darkens the screen edges.
            fullScreen = new Rectangle();
            fullScreen.X = 0;
            fullScreen.Y = 0;
            fullScreen.Width = Game.GraphicsDevice.Viewport.Width;
            fullScreen.Height = Game.GraphicsDevice.Viewport.Height;

            ImageLabel labelSelect = new ImageLabel();
            labelSelect.SpriteBatch = this.spriteBatch;
            labelSelect.Image = content.Load<Texture2D>("button-A");
            labelSelect.Text = this.SelectText;
            labelSelect.Spacing = 5;
            labelSelect.SpriteBatch = this.spriteBatch;
            labelSelect.Style.ForeColor = Color.White;
            labelSelect.Style.Font = this.ScreenManager.DefaultFont;
            labelSelect.Style.Margin = new Vector4(0, 0, 15, 0);

            ImageLabel labelCancel = new ImageLabel();
            labelCancel.SpriteBatch = this.spriteBatch;
            labelCancel.Image = content.Load<Texture2D>("button-B");
            labelCancel.Text = this.CancelText;
            labelCancel.Spacing = 5;
            labelCancel.SpriteBatch = this.spriteBatch;
            labelCancel.Style.ForeColor = Color.White;
            labelCancel.Style.Font = this.ScreenManager.DefaultFont;

            this.dialog.Controller = this.ControllingPlayer;
            this.dialog.GraphicsDevice = this.Game.GraphicsDevice;
			
            this.dialog.TitleColor = Color.White;
            this.dialog.SpriteBatch = spriteBatch;
            dialog.RightAlignLabels = true;
            this.dialog.Corner = content.Load<Texture2D>("corner-15x15");
            this.dialog.Blank = content.Load<Texture2D>("blank");
            this.dialog.Style.Visibility = 1f;
            this.dialog.Style.Font = this.ScreenManager.DefaultFont;
            this.dialog.Style.Padding = new Vector4(15, 15, 15, 15);
            this.dialog.Style.ForeColor = Color.White;
            this.dialog.Spacing = 15;
            this.dialog.Title = this.Title;
            this.dialog.SelectLabel = labelSelect;
            this.dialog.CancelLabel =labelCancel;
            
            // Integer division of the title-safe area: a 1152x648 safe area gives a dialog 324
            // high and 384 wide.
            dialog.Style.Height = safeArea.Height / 2;
            dialog.Style.Width = safeArea.Width / 3;
            this.dialog.Content = content;
            // Initialize and PerformLayout come after every style, label and size above has been
            // assigned, so the layout works from the final values.
            this.dialog.Initialize();
            this.dialog.PerformLayout();
            this.dialog.NavigateSoundEffect = content.Load<SoundEffect>("Sounds/Menu/navigate");
            // Raises this screen's event with the screen as sender, then Exit closes the popup.
            this.dialog.MatchTypeSelected += delegate(object sender, EventArgs e)
                {
                    if (this.MatchTypeSelected != null)
                        this.MatchTypeSelected(this, EventArgs.Empty);
                    Exit();
                };
        }
        #endregion

        public override void HandleInput(GameTime gameTime, InputManager input)
        {
            // The dialog is updated from HandleInput rather than from an Update override, so its
            // navigation only advances while this screen receives input.
            dialog.Update(gameTime);

            PlayerIndex pi;
            // B closes the screen without raising MatchTypeSelected, which leaves the dialog's
            // MatchType as the outcome the caller sees.
            if (input.IsB(ControllingPlayer, out pi))
                Exit();
        }

        public override void Draw(GameTime gameTime)
        {
            // The dialog was given this same spriteBatch, so its drawing joins this Begin/End
            // pair; Immediate mode keeps the overlay beneath it, and NonPremultiplied applies the
            // overlay's alpha as straight alpha.
            this.spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            
            this.spriteBatch.Draw(ScreenManager.Blank, fullScreen, Color.Black.WithAlpha(OverlayTransparency));

            this.dialog.Draw(gameTime);
            this.spriteBatch.End();
        }
    }
}
