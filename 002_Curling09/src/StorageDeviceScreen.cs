/*
 * A popup screen that obtains a connected storage device with enough free space. On each Update
 * until the selector has been opened, it checks the current Device: if that device passes, it
 * raises DeviceSelected and exits. Otherwise, once the screen is active and the Guide is hidden,
 * it opens the storage device selector. The asynchronous callback then raises InsufficientSpace,
 * DeviceSelected or Cancelled and exits.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace Curling09
{
	public class StorageDeviceScreen : GameScreen
	{
		public event EventHandler<EventArgs> DeviceSelected;
		public event EventHandler<EventArgs> Cancelled;
		public event EventHandler<EventArgs> InsufficientSpace;

		public StorageDevice Device { get; internal set; }
		public long MinimumSpaceRequired { get; set; }
		public OperationMode Mode { get; set; }

		/// <summary>
		/// What a save writes: every file, or only the stats.
		/// </summary>
		public enum OperationMode { All, StatsOnly }

		private bool haveShownGuide;

		public StorageDeviceScreen()
		{
			IsPopup = true;
		}

		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

			if (!haveShownGuide)
			{
                bool go = Device != null && Device.IsConnected;
                // A MinimumSpaceRequired of zero or less skips the free-space check, so any
                // connected device is accepted.
                if (go && MinimumSpaceRequired > 0) { go = Device.FreeSpace >= MinimumSpaceRequired; }
				
                if (go)
				{
                    if (DeviceSelected != null) { DeviceSelected(this, EventArgs.Empty); }
					
					Exit();
					return;
				}
                else
                {
                    if (IsActive && !Guide.IsVisible)
                    {
                        // Set before the asynchronous call so later Updates do not open the
                        // selector again while its callback is still pending.
                        haveShownGuide = true;

                        // A set controlling player limits the selector to that player; otherwise
                        // the overload without a player index is used.
                        if (ControllingPlayer != null)
                        {
                            Guide.BeginShowStorageDeviceSelector((PlayerIndex)ControllingPlayer,
                                                                 (int)MinimumSpaceRequired, 0, EndStorageDeviceSelection, null);
                        }
                        else
                        {
                            Guide.BeginShowStorageDeviceSelector((int)MinimumSpaceRequired, 0, EndStorageDeviceSelection, null);
                        }
                    }
                }
			}
		}

		private void EndStorageDeviceSelection(IAsyncResult result)
		{
			StorageDevice newDevice = Guide.EndShowStorageDeviceSelector(result);
			// Cleared first, so Device stays null after a cancel or an insufficient-space result.
			Device = null;

			if (newDevice != null && newDevice.IsConnected)
			{
				// Do we have enough space on the new device?
				if (newDevice.FreeSpace < MinimumSpaceRequired)
				{
                    if (InsufficientSpace != null) { InsufficientSpace(this, EventArgs.Empty); }
				}
				else
				{
					Device = newDevice;
                    if (DeviceSelected != null) { DeviceSelected(this, EventArgs.Empty); }
				}
			}
			else
			{
                if (Cancelled != null) { Cancelled(this, EventArgs.Empty); }
			}

			// Every outcome of the callback ends by exiting the screen.
			Exit();
		}

		internal override void OnRemoving()
		{
			base.OnRemoving();

			// Reset so a new device selection can be carried out
			haveShownGuide = false;
		}
	}
}
