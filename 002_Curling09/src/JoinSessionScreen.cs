using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;

using dadooGames.UI;


namespace Curling09
{
	/// <summary>
	/// Popup listing the available sessions. A joins the highlighted one, Y switches to the create
	/// screen and B cancels. This screen owns the session collection and disposes it when it exits.
	/// </summary>
	public class JoinSessionScreen : GameScreen
	{
		SpriteBatch spriteBatch;
		JoinNetworkSessionDialog dialog;
		Rectangle fullScreen;
		AvailableNetworkSessionCollection availableSessions;


		/// <summary>
		/// Gets or sets the dialog's background color.
		/// </summary>
		/// <value>The dialog's background color.</value>
		public Color BackColor
		{
			get { return dialog.BackColor; }
			set { dialog.BackColor = value; }
		}


		/// <summary>
		/// Gets or sets the create label.
		/// </summary>
		/// <value>The create label.</value>
		public string CreateText { get; set; }
		/// <summary>
		/// Gets or sets the join label.
		/// </summary>
		/// <value>The join label.</value>
		public string JoinText { get; set; }
		/// <summary>
		/// Gets or sets the cancel label.
		/// </summary>
		/// <value>The cancel label.</value>
		public string CancelText { get; set; }
		/// <summary>
		/// Gets or sets the title.
		/// </summary>
		/// <value>The title.</value>
		public string Title { get; set; }
		/// <summary>
		/// Gets or sets the amount the underlying screen is overlaid with black.
		/// </summary>
		public float OverlayTransparency { get; set; }
		/// <summary>
		/// Gets or sets the type of session.
		/// </summary>
		public NetworkSessionType SessionType { get; set; }
		/// <summary>
		/// Gets or sets the create session's properties.
		/// </summary>
		/// <value>The create session properties.</value>
		public NetworkSessionProperties CreateSessionProperties { get; set; }


		/// <summary>
		/// Initializes a new instance of the <see cref="JoinSessionScreen"/> class.
		/// </summary>
		/// <param name="sessions">The available sessions.</param>
		public JoinSessionScreen(AvailableNetworkSessionCollection sessions)
		{
			// Being a popup leaves the screen underneath drawn, which the black overlay then
			// darkens.
			IsPopup = true;

			CreateText = Resources.Join_Create;
			JoinText = Resources.Join_Join;
			CancelText = Resources.Join_Cancel;

			OverlayTransparency = 0.85f;

			availableSessions = sessions;

			dialog = new JoinNetworkSessionDialog(sessions);
			dialog.BackColor = DrawingHelper.Blue;
		}


		public override void Exit()
		{
			// The IsDisposed check lets Exit run more than once without disposing the collection
			// twice.
			if (availableSessions != null && !availableSessions.IsDisposed)
			{
				availableSessions.Dispose();
			}

			base.Exit();
		}


		/// <summary>
		/// Labels and title are built here rather than in the constructor, so texts set by the
		/// caller after construction are used.
		/// </summary>
		public override void LoadContent()
		{
			spriteBatch = new SpriteBatch(ScreenManager.GraphicsDevice);

			fullScreen.X = 0;
			fullScreen.Y = 0;
			fullScreen.Width = Game.GraphicsDevice.Viewport.Width;
			fullScreen.Height = Game.GraphicsDevice.Viewport.Height;

			ImageLabel create = new ImageLabel()
			{
				SpriteBatch = this.spriteBatch,
				Image = Game.Content.Load<Texture2D>("button-Y"),
				Text = CreateText,
				Spacing = 5,
			};

			create.Style.ForeColor = Color.White;
			create.Style.Font = ScreenManager.DefaultFont;

			create.Style.Margin = new Vector4(0, 0, 15, 0);

			ImageLabel join = new ImageLabel()
			{
				SpriteBatch = this.spriteBatch,
				Image = Game.Content.Load<Texture2D>("button-A"),
				Text = JoinText,
				Spacing = 5,
			};

			join.Style.ForeColor = Color.White;
			join.Style.Font = ScreenManager.DefaultFont;

			join.Style.Margin = new Vector4(0, 0, 15, 0);

			ImageLabel cancel = new ImageLabel()
			{
				SpriteBatch = this.spriteBatch,
				Image = Game.Content.Load<Texture2D>("button-B"),
				Text = CancelText,
				Spacing = 5,
			};

			cancel.Style.ForeColor = Color.White;
			cancel.Style.Font = ScreenManager.DefaultFont;

			// Set the dialog properties.
			dialog.Controller = ControllingPlayer;
			dialog.GraphicsDevice = Game.GraphicsDevice;
			dialog.SpriteBatch = this.spriteBatch;
			dialog.RightAlignLabels = true;
			dialog.Corner = Game.Content.Load<Texture2D>("corner-15x15");
			dialog.Blank = Game.Content.Load<Texture2D>("blank");

			// Set the sizes and locations.
			dialog.Style.Visibility = 1f;
			dialog.Style.Font = ScreenManager.DefaultFont;
			dialog.Style.Padding = new Vector4(15);
			dialog.Style.ForeColor = Color.White;
			dialog.Spacing = 15;
			dialog.TitleColor = Color.White;
			dialog.Title = Title;

			dialog.CreateLabel = create;
			dialog.JoinLabel = join;
			dialog.CancelLabel = cancel;

			// Account for game considerations.
			Microsoft.Xna.Framework.Rectangle safeArea = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;
			// The dialog is three quarters of the safe width and half the safe height. A 1152x648
			// safe area gives an 864x324 dialog.
			dialog.Style.Width = (int)(safeArea.Width * 0.75f);
			dialog.Style.Height = safeArea.Height / 2;

			// Initialize the view.
			dialog.Content = Game.Content;
			dialog.Initialize();

			// Perform layout so that draw has measured bounds available.
			dialog.PerformLayout();
		}


		/// <summary>
		/// The dialog updates before input is polled, so A joins whatever is selected this frame.
		/// </summary>
		public override void HandleInput(GameTime gameTime, InputManager input)
		{
			// Check the dialog for any changes.
			dialog.Update(gameTime);

			// Poll for keyboard and gamepad input.
			PlayerIndex playerIndex;

			// B is tested first, so cancel wins if several buttons are down. The return stops the
			// A and Y branches from running after Exit.
			if (input.IsB(ControllingPlayer, out playerIndex))
			{
				Exit();
				return;
			}
			else if (input.IsA(ControllingPlayer, out playerIndex))
			{
				// Control passes to whichever pad pressed A, so the join and the lobby belong to
				// that player.
				ControllingPlayer = playerIndex;
				BeginJoinNetworkSession(dialog.NetworkSession);
			}
			else if (input.IsY(ControllingPlayer, out playerIndex))
			{
				// The screen exits before the create screen is added. Session type and properties
				// carry over to the new screen.
				Exit();

				CreateOrFindSessionScreen screen = new CreateOrFindSessionScreen(Net.NetworkAction.Create);
				screen.SessionType = this.SessionType;
				screen.CreateSessionProperties = this.CreateSessionProperties;

				// Add the screen.
				this.ScreenManager.AddScreen(screen, ControllingPlayer);
			}
		}


		public override void Draw(GameTime gameTime)
		{
			// Draw the overlay to the sprite batch
			spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);

			spriteBatch.Draw(ScreenManager.Blank, fullScreen, Color.Black.WithAlpha(OverlayTransparency));

			// Then draw the dialog.
			dialog.Draw(gameTime);

			spriteBatch.End();
		}


		private void BeginJoinNetworkSession(AvailableNetworkSession availableSession)
		{
			try
			{
				// BeginJoin can throw at once; that case lands in the catch below. Later failures
				// surface in EndJoin instead.
				IAsyncResult result = NetworkSession.BeginJoin(availableSession, null, null);

				AsynchronousWaitScreen screen = new AsynchronousWaitScreen(result);

				screen.Completed += EndJoinNetworkSession;

				ScreenManager.AddScreen(screen, ControllingPlayer);
			}
			catch (Exception ex)
			{
				ScreenManager.AddScreen(new NetworkErrorScreen(ex), ControllingPlayer);
				Exit();
			}
		}


		private void EndJoinNetworkSession(object src, EventArgs e)
		{
			try
			{
				// src is the wait screen that raised Completed. EndJoin rethrows any error from
				// the asynchronous join.
				IAsyncResult result = (src as AsynchronousWaitScreen).CompletedResult;
				NetworkSession networkSession = NetworkSession.EndJoin(result);

				// The joined session is registered with the screen manager before the lobby starts
				// loading.
				ScreenManager.ApplyNetworkSession(networkSession);

				LobbyScreen lobby = new LobbyScreen();

				LoadingScreen.Load(true, ControllingPlayer, lobby);

				Exit();
			}
			catch (Exception ex)
			{
				ScreenManager.AddScreen(new NetworkErrorScreen(ex), ControllingPlayer);
				Exit();
			}
		}
	}
}
