/*
 * Runs a popup screen in which the player picks one of a fixed set of shot presets from a dialog.
 * The constructor creates the dialog and default texts, and LoadContent configures it once and
 * fills it with presets. HandleInput updates the dialog and ends the screen on A or B, raising
 * Selected or Cancelled. Draw darkens the whole screen and draws the dialog on top.
 */
using System;
using dadooGames.UI;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.Diagnostics;
using Microsoft.Xna.Framework.Audio;

namespace Curling09
{
	public class ShotPresetScreen : GameScreen
	{
		private SpriteBatch spriteBatch;
		private ShotPresetDialog dialog;
		private Rectangle fullScreen;

		protected bool hasLoadedContent;

		/// <summary>
		/// Comes straight from the dialog; HandleInput treats null as nothing selected.
		/// </summary>
		public ShotPreset SelectedShotPreset
		{
			get
			{
				return dialog.ShotPreset;
			}
		}
		/// <summary>
		/// Forwards to the dialog, so it can be set before LoadContent; the constructor defaults it
		/// to DrawingHelper.Blue.
		/// </summary>
		public Color BackColor
		{
			get { return dialog.BackColor; }
			set { dialog.BackColor = value; }
		}
		/// <summary>
		/// SelectText, CancelText and Title are copied into the labels and the dialog in
		/// LoadContent, so later changes don't reach them.
		/// </summary>
		public string SelectText { get; set; }
		public string CancelText { get; set; }
		public string Title { get; set; }
		public float OverlayTransparency { get; set; }

		public event EventHandler<EventArgs> Selected;
		public event EventHandler<EventArgs> Cancelled;

		public ShotPresetScreen()
			: base()
		{
			//Make this form a popup
			IsPopup = true;

			//Default the text
			SelectText = Resources.ShotPreset_Accept;
			CancelText = Resources.Confirm_Cancel;

			// Alpha of the black overlay that Draw lays over the screen below.
			OverlayTransparency = 0.85f;

			// The dialog exists from construction, so BackColor can be read or set at any time.
			dialog = new ShotPresetDialog();
			dialog.BackColor = DrawingHelper.Blue;
		}

		public override void LoadContent()
		{
			// Sanity check
			if (hasLoadedContent)
				return;

			// Set first, so repeat calls return early and never add the presets a second time.
			hasLoadedContent = true;
			spriteBatch = new SpriteBatch(ScreenManager.GraphicsDevice);

			fullScreen = new Rectangle();
			fullScreen.X = 0;
			fullScreen.Y = 0;
			fullScreen.Width = Game.GraphicsDevice.Viewport.Width;
			fullScreen.Height = Game.GraphicsDevice.Viewport.Height;

			
			ImageLabel selectLabel = new ImageLabel();
			selectLabel.SpriteBatch = spriteBatch;
			selectLabel.Image = Game.Content.Load<Texture2D>("button-A");
			selectLabel.Text = SelectText;
			selectLabel.Spacing = 5;
			selectLabel.SpriteBatch = spriteBatch;
			selectLabel.Style.ForeColor = Color.White;
			selectLabel.Style.Font = ScreenManager.DefaultFont;
			selectLabel.Style.Margin = new Vector4(0, 0, 15, 0);

			ImageLabel cancelLabel = new ImageLabel();
			cancelLabel.SpriteBatch = spriteBatch;
			cancelLabel.Image = Game.Content.Load<Texture2D>("button-B");
			cancelLabel.Text = CancelText;
			cancelLabel.Spacing = 5;
			cancelLabel.SpriteBatch = spriteBatch;
			cancelLabel.Style.ForeColor = Color.White;
			cancelLabel.Style.Font = ScreenManager.DefaultFont;

			// The dialog takes its input from the controlling player as it is at load time.
			dialog.Controller = ControllingPlayer;
			dialog.GraphicsDevice = Game.GraphicsDevice;
			dialog.SpriteBatch = spriteBatch;
			dialog.RightAlignLabels = true;
			dialog.Corner = Game.Content.Load<Texture2D>("corner-15x15");
			dialog.Blank = Game.Content.Load<Texture2D>("blank");
			dialog.Style.Visibility = 1f;
			dialog.Style.Font = ScreenManager.DefaultFont;
			dialog.Style.Padding = new Vector4(15);
			dialog.Style.ForeColor = Color.White;
			dialog.Spacing = 15;
			dialog.TitleColor = Color.White;
			dialog.Title = Title;
			dialog.SelectLabel = selectLabel;
			dialog.CancelLabel = cancelLabel;
			Rectangle titleArea = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;
			// Sized from the title-safe area: a 1152x648 area gives an 864x324 dialog.
			dialog.Style.Width = (int)(titleArea.Width * 0.75f);
			dialog.Style.Height = titleArea.Height / 2;

			dialog.Content = Game.Content;
			// Initialize runs after Content and the style are set; presets are added after it, and
			// layout is done once they are all in.
			dialog.Initialize();

			AddShotPresets();

			dialog.PerformLayout();

			// The navigate sound is attached last, after setup is finished.
			dialog.NavigateSoundEffect = Game.Content.Load<SoundEffect>("Sounds/Menu/navigate");
		}

		public override void HandleInput(GameTime gameTime, InputManager input)
		{
			// The dialog updates on every call, before the buttons are checked.
			dialog.Update(gameTime);

			// Exit on B
			PlayerIndex player;
			// B is checked first and returns, so if A and B are both pressed the screen is
			// cancelled.
			if (input.IsB(ControllingPlayer, out player))
			{
				if (Cancelled != null)
					Cancelled(this, EventArgs.Empty);

				Exit();
				return;
			}

			//Process A input - check if there's something to select and select it if so

			if (input.IsA(ControllingPlayer, out player))
			{
				ControllingPlayer = player;

				// Selected is raised only when a preset is chosen, but the screen exits on A
				// either way, and the player who pressed A becomes the controlling player.
				var selected = SelectedShotPreset;
				if (selected != null)
				{
					if(Selected != null)
						Selected(this, EventArgs.Empty);
				}
				Exit();
			}

		}

		public override void Draw(GameTime gameTime)
		{
			// Immediate mode with non-premultiplied blending draws in call order, so the dialog
			// lands over the dark layer.
			spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);

			// OverlayTransparency, 0.85 by default, is passed as the overlay's alpha.
			spriteBatch.Draw(ScreenManager.Blank, fullScreen, Color.Black.WithAlpha(OverlayTransparency));

			dialog.Draw(gameTime);

			spriteBatch.End();
		}

		public override void Exit()
		{
			base.Exit();

			// Clearing the selection runs with the navigate sound unset, so any sound it would
			// trigger is skipped; the sound is then put back for the next time the screen is
			// shown.
			var oldEffect = dialog.NavigateSoundEffect;
			dialog.NavigateSoundEffect = null;
			dialog.ClearSelection();
			dialog.NavigateSoundEffect = oldEffect;
		}

		/// <summary>
		/// Virtual, so a subclass can supply a different set of presets; it runs once, from
		/// LoadContent.
		/// </summary>
		protected virtual void AddShotPresets()
		{
			ShotPreset preset;
			ShotPreset.Stone stone;

			// Each preset gets a new ShotPreset and each stone a new ShotPreset.Stone, so entries
			// already added are not changed by the next block.
			preset = new ShotPreset();
			preset.ShooterColor = Color.Yellow;

			stone = new ShotPreset.Stone();
			stone.Color = Color.Red;
			// The two red stones mirror each other about X = 0, and the yellow stone sits on the
			// center line.
			stone.Position = new Vector2(-3.4f, 656.0f);
			preset.Stones.Add(stone);

			stone = new ShotPreset.Stone();
			stone.Color = Color.Red;
			stone.Position = new Vector2(3.4f, 656.0f);
			preset.Stones.Add(stone);

			stone = new ShotPreset.Stone();
			stone.Color = Color.Yellow;
			stone.Position = new Vector2(0.0f, 627.0f);
			preset.Stones.Add(stone);

			// AddShot pairs the preset with its localized name from Resources.
			dialog.AddShot(Resources.Preset_Runback, preset);

			//preset #2
			preset = new ShotPreset();
			preset.ShooterColor = Color.Yellow;

			stone = new ShotPreset.Stone();
			stone.Color = Color.Red;
			stone.Position = new Vector2(6.2f, 621.0f);
			preset.Stones.Add(stone);

			stone = new ShotPreset.Stone();
			stone.Color = Color.Yellow;
			stone.Position = new Vector2(-6.0f, 625.0f);
			preset.Stones.Add(stone);

			stone = new ShotPreset.Stone();
			stone.Color = Color.Red;
			stone.Position = new Vector2(3.2f, 659.0f);
			preset.Stones.Add(stone);

			dialog.AddShot(Resources.Preset_ThroughPort, preset);

			//preset #3
			preset = new ShotPreset();
			preset.ShooterColor = Color.Yellow;

			stone = new ShotPreset.Stone();
			stone.Color = Color.Red;
			stone.Position = new Vector2(2.5f, 662.0f);
			preset.Stones.Add(stone);

			stone = new ShotPreset.Stone();
			stone.Color = Color.Red;
			stone.Position = new Vector2(-3.2f, 658.0f);
			preset.Stones.Add(stone);

			dialog.AddShot(Resources.Preset_Double, preset);

			//preset #4
			preset = new ShotPreset();
			preset.ShooterColor = Color.Yellow;

			stone = new ShotPreset.Stone();
			stone.Color = Color.Red;
			stone.Position = new Vector2(2.0f, 651.0f);
			preset.Stones.Add(stone);

			stone = new ShotPreset.Stone();
			stone.Color = Color.Red;
			stone.Position = new Vector2(8.3f, 664.0f);
			preset.Stones.Add(stone);

			stone = new ShotPreset.Stone();
			stone.Color = Color.Red;
			stone.Position = new Vector2(-11.6f, 664.5f);
			preset.Stones.Add(stone);

			stone = new ShotPreset.Stone();
			stone.Color = Color.Yellow;
			stone.Position = new Vector2(-6.7f, 629.5f);
			preset.Stones.Add(stone);

			dialog.AddShot(Resources.Preset_Triple, preset);

			//preset #5
			preset = new ShotPreset();
			preset.ShooterColor = Color.Yellow;

			stone = new ShotPreset.Stone();
			stone.Color = Color.Yellow;
			stone.Position = new Vector2(0.0f, 633.6f);
			preset.Stones.Add(stone);

			stone = new ShotPreset.Stone();
			stone.Color = Color.Red;
			stone.Position = new Vector2(-9.0f, 663.0f);
			preset.Stones.Add(stone);

			stone = new ShotPreset.Stone();
			stone.Color = Color.Red;
			stone.Position = new Vector2(9.0f, 663.0f);
			preset.Stones.Add(stone);

			dialog.AddShot(Resources.Preset_HitRoll, preset);

			//preset #6
			preset = new ShotPreset();
			preset.ShooterColor = Color.Yellow;

			// All ten stones sit in mirrored pairs or on X = 0, in four colors.
			stone = new ShotPreset.Stone();
			stone.Color = Color.Yellow;
			stone.Position = new Vector2(0.0f, 650.5f);
			preset.Stones.Add(stone);

			stone = new ShotPreset.Stone();
			stone.Color = Color.Blue;
			stone.Position = new Vector2(-3.65f, 655.0f);
			preset.Stones.Add(stone);

			stone = new ShotPreset.Stone();
			stone.Color = Color.Blue;
			stone.Position = new Vector2(3.65f, 655.0f);
			preset.Stones.Add(stone);

			stone = new ShotPreset.Stone();
			stone.Color = Color.Red;
			stone.Position = new Vector2(0.0f, 662.0f);
			preset.Stones.Add(stone);

			stone = new ShotPreset.Stone();
			stone.Color = Color.Red;
			stone.Position = new Vector2(-7.9f, 662.0f);
			preset.Stones.Add(stone);

			stone = new ShotPreset.Stone();
			stone.Color = Color.Red;
			stone.Position = new Vector2(7.9f, 662.0f);
			preset.Stones.Add(stone);

			stone = new ShotPreset.Stone();
			stone.Color = Color.YellowGreen;
			stone.Position = new Vector2(-4.8f, 669.0f);
			preset.Stones.Add(stone);

			stone = new ShotPreset.Stone();
			stone.Color = Color.YellowGreen;
			stone.Position = new Vector2(4.8f, 669.0f);
			preset.Stones.Add(stone);

			stone = new ShotPreset.Stone();
			stone.Color = Color.YellowGreen;
			stone.Position = new Vector2(-12.3f, 669.0f);
			preset.Stones.Add(stone);

			stone = new ShotPreset.Stone();
			stone.Color = Color.YellowGreen;
			stone.Position = new Vector2(12.3f, 669.0f);
			preset.Stones.Add(stone);

			dialog.AddShot(Resources.Preset_Bowling, preset);
		}
	}
}
