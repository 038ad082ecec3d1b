/*
 * Builds the pause menu shown inside a content dialog and routes each item to its own screen or
 * action. LoadContent adds the items in order: quit, tell-a-friend (only for a signed-in gamer
 * whose communication is not blocked), options, controls and tutorial. It must run after
 * Controller, Content and SpriteBatch are set, because it copies them onto the menu. Each handler
 * clears the menu's activation and plays the activate sound. It then pushes a screen for the same
 * controller. Quitting goes through a confirm screen and raises Quit only once the player accepts.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using dadooGames;
using dadooGames.UI;

namespace Curling09
{
    public class PauseDialog : ContentDialogBase
    {
        private PauseMenu menu;

        public ImageLabel SelectLabel { get; set; }
        public ImageLabel CancelLabel { get; set; }

        public SoundEffect NavigateSoundEffect { get; set; }
        public SoundEffect ActivateSoundEffect { get; set; }

        /// <summary>
        /// Raised after a confirmed quit, once the match has been disposed or the local team
        /// removed.
        /// </summary>
        public event EventHandler Quit;

        public PauseDialog()
        {
            menu = new PauseMenu();
        }

        public override void LoadContent()
        {
            menu.Enabled = true;
            menu.InputManager = ScreenManager.Current.InputManager;
            // The menu shares the dialog's content, controller and sprite batch, so these must be
            // set before LoadContent.
            menu.Content = Content;
            menu.Controller = Controller;
            menu.SpriteBatch = SpriteBatch;

            menu.Style.Visibility = 1.0f;

            menu.ItemStyle.Visibility = 1.0f;
            menu.ItemStyle.Font = Content.Load<SpriteFont>(@"Fonts/information");
            menu.ItemStyle.ForeColor = Color.White;
            menu.ItemStyle.Padding = new Vector4(15.0f, 5.0f, 15.0f, 5.0f);

            menu.SelectedItemStyle.Visibility = 1.0f;
            menu.SelectedItemStyle.Font = Content.Load<SpriteFont>(@"Fonts/information");
            menu.SelectedItemStyle.ForeColor = DrawingHelper.Blue;
            menu.SelectedItemStyle.Padding = new Vector4(15.0f, 5.0f, 15.0f, 5.0f);

            var quit = new MenuItem();
            quit.Value = Resources.Menu_Pause_Quit;
            quit.Activated += new EventHandler(menu_Quit);

            menu.AddItem(quit);

            // Tell-a-friend is offered only when a controller is assigned and its signed-in gamer
            // is not blocked from communication.
            if (Controller.HasValue)
            {
                var gamer = Gamer.SignedInGamers[Controller.Value];

                if (gamer != null && gamer.Privileges.AllowCommunication != GamerPrivilegeSetting.Blocked)
                {
                    var tellafriend = new MenuItem();
                    tellafriend.Value = Resources.Menu_Pause_TellAFriend;
                    tellafriend.Activated += new EventHandler(menu_TellAFriend);

                    menu.AddItem(tellafriend);
                }
            }

            var options = new MenuItem();
            options.Value = Resources.Menu_Pause_Options;
            options.Activated += new EventHandler(menu_Options);

            menu.AddItem(options);

            var controls = new MenuItem();
            controls.Value = Resources.Menu_Controls_Options;
            controls.Activated += new EventHandler(menu_Controls);
            
            menu.AddItem(controls);

            var tutorial = new MenuItem();
            tutorial.Value = Resources.Menu_Pause_Tutorial;
            tutorial.Activated += new EventHandler(menu_Tutorial);

            menu.AddItem(tutorial);

            // Only selection changes play the navigate sound; activations play their own sound in
            // each handler.
            menu.SelectionChanged += new MenuItemEventHandler<string>(OnNavigate);

            menu.LoadContent();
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
            // Layout is cleared before the width changes, so PerformLayout measures again at the
            // new width.
            menu.ClearLayout();
            menu.Style.Width = (int)Math.Ceiling(width);
            // The returned height is the laid-out Y plus the style's Margin.Y minus Margin.W.
            return menu.PerformLayout().Y + menu.Style.Margin.Y - menu.Style.Margin.W;
        }

        protected override void DrawContent(GameTime gameTime)
        {
            menu.Draw(gameTime);
        }

        public override void PerformLayout()
        {
            // The label list is rebuilt on every layout pass, so repeated calls do not add the
            // same labels twice.
            Labels.Clear();

            if (SelectLabel != null)
                Labels.Add(SelectLabel);

            if (CancelLabel != null)
                Labels.Add(CancelLabel);

            base.PerformLayout();
        }

        public override void Update(GameTime gameTime)
        {
            menu.Update(gameTime);
        }

        void menu_Options(object src, EventArgs e)
        {
            // Activation is cleared first so the item can be activated again when the pushed
            // screen closes.
            menu.ClearActivation();

            if (ActivateSoundEffect != null)
                ActivateSoundEffect.Play();

            var options = new OptionsScreen();
            ScreenManager.Current.AddScreen(options, Controller);
        }

        void menu_Controls(object src, EventArgs e)
        {
            menu.ClearActivation();

            if (ActivateSoundEffect != null)
                ActivateSoundEffect.Play();

            var controls = new ControlsScreen();
            ScreenManager.Current.AddScreen(controls, Controller);
        }

        void menu_Tutorial(object src, EventArgs e)
        {
            menu.ClearActivation();

            if (ActivateSoundEffect != null)
                ActivateSoundEffect.Play();

            var tutorial = new HowToCurlScreen();
            ScreenManager.Current.AddScreen(tutorial, Controller);
        }

        void menu_TellAFriend(object src, EventArgs e)
        {
            menu.ClearActivation();

            if (ActivateSoundEffect != null)
                ActivateSoundEffect.Play();

            // The compose message is skipped while the Guide is already showing or when the menu
            // has no controller.
            if (!Guide.IsVisible && menu.Controller != null)
                Guide.ShowComposeMessage(menu.Controller.Value, Resources.TellAFriend, null);
        }

        void menu_Quit(object src, EventArgs e)
        {
            menu.ClearActivation();

            if (ActivateSoundEffect != null)
                ActivateSoundEffect.Play();

            var confirm = new ConfirmScreen(Resources.Menu_Pause_QuitConfirm);

            // Only Accepted is handled; declining closes the confirm screen and leaves the dialog
            // open.
            confirm.Accepted += new EventHandler<EventArgs>(menu_QuitConfirm);

            confirm.AcceptText = Resources.Yes;
            confirm.CancelText = Resources.No;

            ScreenManager.Current.AddScreen(confirm, Controller);
        }

        void menu_QuitConfirm(object src, EventArgs e)
        {
            // With no controller, or the primary player's controller, the whole match is disposed.
            // Any other local player only removes their own team.
            if (Controller == null || Controller == ScreenManager.Current.PrimaryPlayer.PlayerIndex)
                ScreenManager.Current.DisposeMatch(Controller);
            else
                ScreenManager.Current.MatchManager.RemoveLocalTeam(Controller.Value);

            if (Quit != null)
                Quit(this, EventArgs.Empty);
        }
    }
}
