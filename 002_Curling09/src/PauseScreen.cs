/*
 * Popup pause screen that dims the whole viewport and shows a PauseDialog over it. The constructor
 * sets defaults and creates the dialog, so BackColor can be set before LoadContent. Title,
 * SelectText and CancelText are read only in LoadContent, so changes to them after loading have no
 * effect. LoadContent builds the A and B button labels, sizes the dialog from the title-safe area
 * and routes the dialog's Quit event to Exit. Every call to Exit, whether from the dialog, a B
 * press or a caller, raises Dismissed after the base exit.
 */
using System;
using dadooGames.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Curling09
{
    class PauseScreen : GameScreen
    {
        /// <summary>
        /// The sprite batch is created in LoadContent and disposed in UnloadContent. The labels,
        /// the dialog and the overlay draw all share it.
        /// </summary>
        SpriteBatch spriteBatch;

        /// <summary>
        /// This rectangle matches the viewport at load time only, because it is never recomputed
        /// afterwards.
        /// </summary>
        Rectangle fullScreen;

        PauseDialog dialog;

        public float OverlayTransparency
        {
            get;
            set;
        }

        public Color BackColor
        {
            get { return dialog.BackColor; }
            set { dialog.BackColor = value; }
        }

        public string SelectText
        {
            get;
            set;
        }

        public string CancelText
        {
            get;
            set;
        }

        public string Title
        {
            get;
            set;
        }

        public event EventHandler Dismissed;
        
        public PauseScreen()
        {
            IsPopup = true;
            // A black overlay at 0.85 alpha lets 15 percent of the scene behind show through.
            OverlayTransparency = .85f;
            SelectText = Resources.Menu_Select;
            CancelText = Resources.Pause_Cancel;

            dialog = new PauseDialog();
            dialog.BackColor = DrawingHelper.Blue;
        }

        public override void LoadContent()
        {
            var titleSafeArea = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;            

            spriteBatch = new SpriteBatch(this.ScreenManager.GraphicsDevice);

            fullScreen = new Rectangle(
                0, 0, 
                Game.GraphicsDevice.Viewport.Width, 
                Game.GraphicsDevice.Viewport.Height);

            // SELECT LABEL
            var selectLabel = new ImageLabel();
            selectLabel.SpriteBatch = spriteBatch;
            selectLabel.Image = Game.Content.Load<Texture2D>("button-A");
            selectLabel.Text = SelectText;
            selectLabel.Spacing = 5;
            selectLabel.SpriteBatch = spriteBatch;
            selectLabel.Style.ForeColor = Color.White;
            selectLabel.Style.Font = ScreenManager.DefaultFont;
            selectLabel.Style.Margin = new Vector4(0, 0, 15, 0);

            // CANCEL LABEL
            var cancelLabel = new ImageLabel();
            cancelLabel.SpriteBatch = spriteBatch;
            cancelLabel.Image = Game.Content.Load<Texture2D>("button-B");
            cancelLabel.Text = CancelText;
            cancelLabel.Spacing = 5;
            cancelLabel.SpriteBatch = spriteBatch;
            cancelLabel.Style.ForeColor = Color.White;
            cancelLabel.Style.Font = ScreenManager.DefaultFont;

            // Dialog properties
            dialog.Controller = ControllingPlayer;
            dialog.GraphicsDevice = Game.GraphicsDevice;
            dialog.TitleColor = DrawingHelper.Blue;
            dialog.SpriteBatch = spriteBatch;
            dialog.RightAlignLabels = true;
            dialog.Corner = Game.Content.Load<Texture2D>("corner-15x15");
            dialog.Blank = Game.Content.Load<Texture2D>("blank");
            dialog.Style.Visibility = 1.0f;
            dialog.Style.Font = ScreenManager.DefaultFont;
            dialog.Style.Padding = new Vector4(15);
            dialog.Style.ForeColor = Color.White;
            dialog.Spacing = 15;
            dialog.Title = Title;
            dialog.SelectLabel = selectLabel;
            dialog.CancelLabel = cancelLabel;
            dialog.NavigateSoundEffect = Game.Content.Load<Microsoft.Xna.Framework.Audio.SoundEffect>("Sounds/Menu/navigate");
            dialog.ActivateSoundEffect = Game.Content.Load<Microsoft.Xna.Framework.Audio.SoundEffect>("Sounds/Menu/activate");

            // Integer division gives half the safe height and a third of the safe width. For
            // example, a 1152x648 safe area gives a 384x324 dialog.
            dialog.Style.Height = titleSafeArea.Height / 2;
            dialog.Style.Width = titleSafeArea.Width / 3;
            dialog.Content = Game.Content;
            dialog.Initialize();

            dialog.PerformLayout();

            // Quitting from the dialog goes through Exit, so Dismissed fires just as it does for a
            // B press.
            dialog.Quit += (sender, e) => { Exit(); };
        }

        public override void HandleInput(GameTime gameTime, InputManager input)
        {
            // The dialog is updated before the B check, and a B press closes the screen whatever
            // the dialog is doing.
            dialog.Update(gameTime);

            PlayerIndex playerIndex;
            if (input.IsB(ControllingPlayer, out playerIndex))
            {
                Exit();
            }            
        }

        public override void UnloadContent()
        {
            spriteBatch.Dispose();
        }

        public override void Draw(GameTime gameTime)
        {
            // NonPremultiplied blending lets the alpha set by WithAlpha fade the black overlay
            // over the screens beneath it.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            
            // EDGES
            spriteBatch.Draw(this.ScreenManager.Blank, fullScreen, Color.Black.WithAlpha(OverlayTransparency));
            
            // The dialog draws through the same sprite batch inside this Begin/End pair. With
            // Deferred sorting it lands after the overlay, so it appears on top.
            dialog.Draw(gameTime);
            spriteBatch.End();
        }

        public override void Exit()
        {
            // The base exit runs first and listeners are told afterwards. The null check covers
            // the case where nothing has subscribed.
            base.Exit();

            if (Dismissed != null)
            {
                Dismissed(this, EventArgs.Empty);
            }
        }
    }
}
