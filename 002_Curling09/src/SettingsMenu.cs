using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using dadooGames;
using dadooGames.UI;


namespace Curling09
{
	/// <summary>
	/// Only the selected item's container, if it is an IPlayerController, is enabled. It takes
	/// input from this menu's controller.
	/// </summary>
	public class SettingsMenu : ContainerMenuBase
	{
		Texture2D blank;
		Texture2D itemCorner;
		Texture2D menuCorner;

		public SpriteBatch SpriteBatch { get; set; }

		/// <summary>
		/// Gets or sets the color of the background.
		/// </summary>
		/// <value>The color of the background.</value>
		public Color? BackColor { get; set; }

		/// <summary>
		/// Gets or sets the color of the selected item's background.
		/// </summary>
		/// <value>The color of the selected item's background.</value>
		public Color? SelectedItemBackColor { get; set; }


		public SettingsMenu()
			: base()
		{
			SelectedItemBackColor = Color.White;
		}


		public override void LoadContent()
		{
			blank = Content.Load<Texture2D>("blank");
			itemCorner = Content.Load<Texture2D>("corner-10x10");
			menuCorner = Content.Load<Texture2D>("corner-15x15");
		}


		public void SetEnabled(bool enabled)
		{
			this.Enabled = enabled;
			// The menu and the selected item's container are switched together, so they cannot
			// disagree; as on a selection change, a disabled item's container stays inert.
			SetContainerEnabled(SelectedItem as ContainerMenuItem, enabled && SelectedItem != null && SelectedItem.Enabled);
		}


		protected override void OnSelectionChanged(MenuItem<string> previous, MenuItem<string> current)
		{
			base.OnSelectionChanged(previous, current);

			// The old container is disabled first. The new one follows its item's Enabled flag, so
			// a disabled item's container stays inert.
			SetContainerEnabled(previous as ContainerMenuItem, false);
			SetContainerEnabled(current as ContainerMenuItem, current.Enabled);
		}


		protected void SetContainerEnabled(ContainerMenuItem item, bool enabled)
		{
			if (item != null)
			{
				IPlayerController controller = item.Container as IPlayerController;
				if (controller != null)
				{
					controller.Enabled = enabled;
					// The controller is copied on every toggle, so containers follow whichever
					// player drives the menu.
					controller.Controller = this.Controller;
				}
			}
		}


		protected override void DrawBackground(Microsoft.Xna.Framework.Rectangle bounds)
		{
			// A null BackColor skips the background entirely.
			if (BackColor.HasValue)
			{
				DrawingHelper.DrawRectangle(bounds, BackColor.Value.WithAlpha(Style.Visibility),
					menuCorner, blank, SpriteBatch);
			}
		}


		protected override void DrawItem(MenuItem<string> item, Style style, Microsoft.Xna.Framework.Rectangle bounds, bool selected)
		{
			// Visibility 0 draws nothing; values below 1 fade every colour by the same alpha.
			if (Style.Visibility > 0f)
			{
				if (selected)
				{
					if (SelectedItemBackColor.HasValue)
					{
						DrawingHelper.DrawRectangle(bounds, SelectedItemBackColor.Value.WithAlpha(Style.Visibility),
							itemCorner, blank, SpriteBatch);
					}
				}

				// Items with empty text draw only their selection rectangle.
				if (!string.IsNullOrEmpty(item.Value))
				{
					Color on = style.ForeColor.WithAlpha(Style.Visibility);
					Color off = Color.LightGray.WithAlpha(Style.Visibility);

					Vector2 position = new Vector2();
					position.X = bounds.X + (int)style.Padding.X;
					position.Y = bounds.Y + (int)style.Padding.Y;

					// A selected item always uses ForeColor; an unselected disabled item uses
					// light gray.
					SpriteBatch.DrawString(style.Font, item.Value, position,
						selected ? on : (item.Enabled ? on : off));
				}
			}
		}
	}
}
