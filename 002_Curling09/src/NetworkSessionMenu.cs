/*
 * Shows up to five available network sessions as menu rows and maps the selected row back to its
 * session. DataBind rebuilds the rows and tags each one with an Entry that wraps its session.
 * SelectedNetworkSession and DrawItem read that tag back, and DrawItem draws the label on the left
 * and the Entry's round-trip text right-aligned.
 */
using System;
using System.Linq;
using dadooGames;
using dadooGames.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;

namespace Curling09
{
	public class NetworkSessionMenu : MenuBase
	{
		private const string ENTRY_FORMAT = "{0} ({1}-{2}-{3})";
		private const int MAX_ITEMS = 5;
		Texture2D blank;
		Texture2D itemCorner;

		public AvailableNetworkSession SelectedNetworkSession
		{
			get
			{
				// Returns null when no item is selected; otherwise reads the session from the
				// Entry that DataBind stored in the item's Tag.
				AvailableNetworkSession session = null;
				MenuItem<string> selectedItem = this.SelectedItem;
				if (selectedItem != null)
					session = (selectedItem.Tag as Entry).NetworkSession;
				return session;
			}
		}

		public SpriteBatch SpriteBatch
		{
			get;
			set;
		}

		public void DataBind(AvailableNetworkSessionCollection sessions)
		{
			ClearLayout();
			this.Items.Clear();

			// Only the first MAX_ITEMS sessions are listed; with eight sessions, the last three
			// are dropped.
			for (int i = 0; i < sessions.Count && i < MAX_ITEMS; i++)
			{
				var session = sessions[i];
				var item = new MenuItem();
				// The label is the host gamertag followed by session properties 5, 6 and 7 in
				// parentheses, separated by dashes.
				item.Value = string.Format(
					ENTRY_FORMAT,
					session.HostGamertag,
					session.SessionProperties[5].GetValueOrDefault(),
					session.SessionProperties[6].GetValueOrDefault(),
					session.SessionProperties[7].GetValueOrDefault());
				item.Tag = new Entry(session);
				this.AddItem(item);
			}
			PerformLayout();
		}

		public override void LoadContent()
		{
			this.blank = Content.Load<Texture2D>("blank");
			this.itemCorner = Content.Load<Texture2D>("corner-10x10");
		}

		protected override void DrawItem(MenuItem<string> item, Style style, Rectangle bounds, bool selected)
		{
			if (Style.Visibility > 0)
			{
				if (selected)
					DrawingHelper.DrawRectangle(
						bounds,
						Color.White.WithAlpha(this.Style.Visibility),
						itemCorner,
						blank,
						this.SpriteBatch);

				var pos = new Vector2();
				pos.X = bounds.X + (int)style.Padding.X;
				pos.Y = bounds.Y + (int)style.Padding.Y;
				this.SpriteBatch.DrawString(style.Font, item.Value, pos, style.ForeColor.WithAlpha(this.Style.Visibility));

				Entry entry = item.Tag as Entry;
				// Right-aligns the round-trip text: the right edge, minus Padding.X and Padding.Z,
				// minus the measured text width.
				pos.X =
					bounds.X + bounds.Width -
						style.Padding.X - style.Padding.Z -
						style.Font.MeasureString(entry.QualityOfService).X;
				this.SpriteBatch.DrawString(style.Font, entry.QualityOfService, pos, style.ForeColor.WithAlpha(this.Style.Visibility));
			}
		}

		class Entry
		{
			const int MAX_QUALITYOFSERVICE = 9999;
			const string UNKNOWN_QUALITY = "--";
			string qualityOfService;
			bool hasDeterminedQOS;

			public AvailableNetworkSession NetworkSession
			{
				get;
				private set;
			}

			public string CurrentGamerCount
			{
				get;
				private set;
			}

			public string QualityOfService
			{
				get
				{
					// Computed once, the first time the session's quality data is available, and
					// then cached; until then the placeholder set in the constructor is returned.
					// Example: an average of 123.7 ms truncates to 123, and 15000 ms is capped at
					// 9999.
					if (!hasDeterminedQOS && this.NetworkSession.QualityOfService.IsAvailable)
					{
						int roundtripMilliseconds = (int)Math.Min(
							MAX_QUALITYOFSERVICE, 
							this.NetworkSession.QualityOfService.AverageRoundtripTime.TotalMilliseconds);
						qualityOfService = roundtripMilliseconds + Resources.Space + Resources.Milliseconds;
						hasDeterminedQOS = true;
					}
					return qualityOfService;
				}
			}

			public Entry(AvailableNetworkSession session)
			{
				this.NetworkSession = session;
				CurrentGamerCount = session.CurrentGamerCount.ToString();
				qualityOfService = UNKNOWN_QUALITY;
			}
		}
	}
}
