/*
 * Dialog that lists the available network sessions in a NetworkSessionMenu so one can be picked,
 * and exposes the pick through NetworkSession. LoadContent connects the menu to the screen
 * manager's input, this dialog's content and its sprite batch. It then styles normal and selected
 * items and binds the session collection. SetMaximumContentWidth sizes the menu,
 * SetContentPosition places it, and PerformLayout rebuilds the footer labels from whichever of
 * create, join and cancel are set.
 */
using System;
using dadooGames.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;

namespace Curling09
{
    public class JoinNetworkSessionDialog : ContentDialogBase
    {
        NetworkSessionMenu menu;

        AvailableNetworkSessionCollection networkSessions;

        /// <summary>
        /// Nothing is stored here: the value is read from the menu's current selection each time.
        /// </summary>
        public AvailableNetworkSession NetworkSession { get { return menu.SelectedNetworkSession; } }

        public ImageLabel CreateLabel { get; set; }

        public ImageLabel JoinLabel { get; set; }

        public ImageLabel CancelLabel { get; set; }

        public JoinNetworkSessionDialog(AvailableNetworkSessionCollection sessions)
        {
            menu = new NetworkSessionMenu();
            networkSessions = sessions;
        }

        public override void LoadContent()
        {
            menu.Enabled = true;
            menu.InputManager = ScreenManager.Current.InputManager;
            menu.Content = this.Content;
            menu.SpriteBatch = this.SpriteBatch;

            menu.Style.Visibility = 1.0f;

            // MENU ITEM STYLES
            menu.ItemStyle.Visibility = 1.0f;
            menu.ItemStyle.Font = this.Content.Load<SpriteFont>("Fonts/information");
            menu.ItemStyle.ForeColor = Color.White;
            menu.ItemStyle.Padding = new Vector4(15, 5, 15, 5);

            // SELECTED MENU ITEM STYLE
            menu.SelectedItemStyle.Visibility = 1.0f;
            menu.SelectedItemStyle.Font = this.Content.Load<SpriteFont>("Fonts/information");            
            menu.SelectedItemStyle.ForeColor = DrawingHelper.Blue;
            menu.SelectedItemStyle.Padding = new Vector4(15, 5, 15, 5);
                        
            menu.LoadContent();
            menu.DataBind(networkSessions);
        }

        protected override void SetContentPosition(Vector2 contentPosition)
        {
            menu.Position = contentPosition;
        }

        protected override float SetMaximumContentWidth(float width)
        {
            menu.ClearLayout();

            // The width is rounded up to whole pixels, so 312.2 becomes 313 and the menu is never
            // narrower than the space offered.
            menu.Style.Width = (int)Math.Ceiling(width);
            // The content height is the laid-out menu height plus the margin's Y minus its W. For
            // example, a layout height of 200 with Y 10 and W 4 gives 206.
            return menu.PerformLayout().Y + menu.Style.Margin.Y - menu.Style.Margin.W;
        }
        
        protected override void DrawContent(GameTime gameTime)
        {
            menu.Draw(gameTime);
        }

        public override void PerformLayout()
        {
            var labels = this.Labels;
            // The list is cleared first so that repeated layouts don't add the same labels twice.
            // Null labels are skipped, and the labels go to the base layout in the order create,
            // join, cancel.
            labels.Clear();
            if (CreateLabel != null)
            {
                labels.Add(CreateLabel);
            }

            if (JoinLabel != null)
            {
                labels.Add(JoinLabel);
            }

            if (CancelLabel != null)
            {
                labels.Add(CancelLabel);
            }

            base.PerformLayout();
        }

        public override void Update(GameTime gameTime)
        {           
            // Only the menu is updated here, and base Update is not called.
            menu.Update(gameTime);
        }       
    }
}
