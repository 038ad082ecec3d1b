/*
 * A start-shot tutorial step that can also show its DescriptionText as a transparent text overlay
 * pinned to the bottom-left, and closes that overlay when the player shoots.
 */
using dadooGames;
using dadooGames.UI;
using Microsoft.Xna.Framework.Graphics;

namespace Curling09
{
	public class DescribedStartShotTutorialStep : StartShotTutorialStep
	{
		GameScreen screen;

		/// <summary>
		/// Does not transfer ownership.
		/// </summary>
		public string DescriptionText
		{
			get;
			set;
		}
		
		/// <summary>
		/// Does not transfer ownership.
		/// </summary>
		public Texture2D DescriptionImage
		{
			get;
			set;
		}

		public override void Activate()
		{
			// An overlay appears only when there is text and no image; otherwise screen stays null
			// and OnShooting has nothing to close.
			if (DescriptionImage == null && !string.IsNullOrEmpty(DescriptionText))
			{
				screen = new TextScreen(DescriptionText)
				{
					OverlayTransparency = 0,
					HorizontalAligment = AlignmentX.Left,
					VerticalAligment = AlignmentY.Bottom,
				};
				ScreenManager.Current.AddScreen(screen, ControllingPlayer);
			}
			base.Activate();
		}

		protected override void OnShooting()
		{
			if (screen != null)
			{
				screen.Exit();
				screen = null;
			}
		}
	}
}
