/*
 * Tracks keyboard and gamepad state for four players and answers edge-triggered questions such as
 * whether a button went down this frame. Update must run once per frame before any query. It
 * shifts each current state into the matching Last array and then reads fresh ones, so every query
 * compares two consecutive snapshots. Press and release checks take an optional player, and null
 * polls players One to Four in turn. The named helpers and the explicit interface members map a
 * keyboard key and gamepad buttons onto one action.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using dadooGames;
using dadooGames.UI;

namespace Curling09
{
	public class InputManager : IMenuInputManager, IDirectionInputManager
	{
		/// <summary>
		/// Size of every per-player array; PlayerIndex One to Four cast to 0 to 3 and index these
		/// arrays directly.
		/// </summary>
		public const int MaxInputs = 4;

		/// <summary>
		/// Deflection a stick must pass to count as a directional press; applied only to the raw,
		/// non-dead-zoned states.
		/// </summary>
		const float THUMBSTICK_THRESHOLD = 0.4f;

		public readonly KeyboardState[] CurrentKeyboardStates;
		public readonly GamePadState[] CurrentGamePadStates;
		/// <summary>
		/// Same pads read with GamePadDeadZone.None, so stick axes keep their full range and
		/// THUMBSTICK_THRESHOLD alone decides what counts as pushed.
		/// </summary>
		readonly GamePadState[] CurrentRawGamePadStates;

		public readonly KeyboardState[] LastKeyboardStates;
		public readonly GamePadState[] LastGamePadStates;
		public readonly GamePadState[] LastRawGamePadStates;

		/// <summary>
		/// Latches true the first time a pad reports connected and is not cleared in this class, so
		/// it records that a pad was seen, not that it is connected now.
		/// </summary>
		public readonly bool[] GamePadWasConnected;

		public InputManager()
		{
			CurrentKeyboardStates = new KeyboardState[MaxInputs];
			CurrentGamePadStates = new GamePadState[MaxInputs];
			CurrentRawGamePadStates = new GamePadState[MaxInputs];

			LastKeyboardStates = new KeyboardState[MaxInputs];
			LastGamePadStates = new GamePadState[MaxInputs];
			LastRawGamePadStates = new GamePadState[MaxInputs];

			GamePadWasConnected = new bool[MaxInputs];
		}

		public void Update(GameTime gameTime)
		{
			// Copy before read: reading the new state first would make Last equal Current, and no
			// press could be detected. A second Update in the same frame has the same effect, so
			// presses vanish before queries see them.
			for (int i = 0; i < MaxInputs; i++)
			{
				LastKeyboardStates[i] = CurrentKeyboardStates[i];
				LastGamePadStates[i] = CurrentGamePadStates[i];
				LastRawGamePadStates[i] = CurrentRawGamePadStates[i];

				CurrentKeyboardStates[i] = Keyboard.GetState((PlayerIndex) i);
				CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex) i);
				CurrentRawGamePadStates[i] = GamePad.GetState((PlayerIndex)i, GamePadDeadZone.None);

				if (CurrentGamePadStates[i].IsConnected)
				{
					GamePadWasConnected[i] = true;
				}
			}
		}

		public bool IsNewKeyPress(Keys key, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
		{
			// With a player given, only that player's slot is tested and playerIndex echoes it
			// back.
			if (controllingPlayer.HasValue)
			{
				playerIndex = controllingPlayer.Value;

				int i = (int)controllingPlayer.Value;

				return (CurrentKeyboardStates[i].IsKeyDown(key) &&
						LastKeyboardStates[i].IsKeyUp(key));
			}
			else
			{
				// Null player: slots are tried in order and || stops at the first hit, so
				// playerIndex names the lowest-numbered player who pressed. Example: only player
				// Three presses, so One and Two fail and playerIndex is Three. If nobody pressed,
				// the last call leaves playerIndex as Four with a false result.
				return (IsNewKeyPress(key, PlayerIndex.One, out playerIndex) ||
						IsNewKeyPress(key, PlayerIndex.Two, out playerIndex) ||
						IsNewKeyPress(key, PlayerIndex.Three, out playerIndex) ||
						IsNewKeyPress(key, PlayerIndex.Four, out playerIndex));
			}
		}

		public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
		{
			if (controllingPlayer.HasValue)
			{
				playerIndex = controllingPlayer.Value;

				int i = (int)playerIndex;

				// Thumbstick directions are not real buttons, so they are tested on the raw states
				// against THUMBSTICK_THRESHOLD; every other button falls through to the dead-zoned
				// states below.
				switch (button)
				{
					case Buttons.RightThumbstickRight:
					case Buttons.RightThumbstickLeft:

					case Buttons.LeftThumbstickLeft:
					case Buttons.LeftThumbstickRight:

					case Buttons.LeftThumbstickUp:
					case Buttons.LeftThumbstickDown:

					case Buttons.RightThumbstickUp:
					case Buttons.RightThumbstickDown:
						return CurrentRawGamePadStates[i].IsThumbstickButtonDown(button, THUMBSTICK_THRESHOLD) &&
								LastRawGamePadStates[i].IsThumbstickButtonUp(button, THUMBSTICK_THRESHOLD);
				}

				// True only on the frame the button goes from up to down; holding it gives false
				// afterwards.
				return (CurrentGamePadStates[i].IsButtonDown(button) &&
						LastGamePadStates[i].IsButtonUp(button));
			}
			else
			{
				return (IsNewButtonPress(button, PlayerIndex.One, out playerIndex) ||
						IsNewButtonPress(button, PlayerIndex.Two, out playerIndex) ||
						IsNewButtonPress(button, PlayerIndex.Three, out playerIndex) ||
						IsNewButtonPress(button, PlayerIndex.Four, out playerIndex));
			}
		}

		public bool IsNewButtonUp(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
		{
			if (controllingPlayer.HasValue)
			{
				playerIndex = controllingPlayer.Value;

				int i = (int)playerIndex;

				// Release edge, true only on the frame the button goes from down to up. Thumbstick
				// directions get no raw-threshold handling here.
				return (CurrentGamePadStates[i].IsButtonUp(button) &&
						LastGamePadStates[i].IsButtonDown(button));
			}
			else
			{
				return (IsNewButtonUp(button, PlayerIndex.One, out playerIndex) ||
						IsNewButtonUp(button, PlayerIndex.Two, out playerIndex) ||
						IsNewButtonUp(button, PlayerIndex.Three, out playerIndex) ||
						IsNewButtonUp(button, PlayerIndex.Four, out playerIndex));
			}
		}

		public bool IsA(PlayerIndex? controller, out PlayerIndex player)
		{
			// The keyboard is checked first; when the key matches, the pad is not polled and
			// player comes from the keyboard check.
			return IsNewKeyPress(Keys.A, controller, out player) ||
				IsNewButtonPress(Buttons.A, controller, out player);
		}

		public bool IsB(PlayerIndex? controller, out PlayerIndex player)
		{
			return IsNewKeyPress(Keys.B, controller, out player) ||
				IsNewButtonPress(Buttons.B, controller, out player);
		}

		public bool IsY(PlayerIndex? controller, out PlayerIndex player)
		{
			return IsNewKeyPress(Keys.Y, controller, out player) ||
				IsNewButtonPress(Buttons.Y, controller, out player);
		}

		public bool IsX(PlayerIndex? controller, out PlayerIndex player)
		{
			return IsNewKeyPress(Keys.X, controller, out player) ||
				IsNewButtonPress(Buttons.X, controller, out player);
		}

		public bool IsPause(PlayerIndex? controller, out PlayerIndex player)
		{
			// Start serves both IsPause and IsStart, so one Start press answers true to both in
			// the same frame; only Escape versus Enter tells them apart.
			return IsNewKeyPress(Keys.Escape, controller, out player) ||
				IsNewButtonPress(Buttons.Start, controller, out player);
		}

		public bool IsStart(PlayerIndex? controller, out PlayerIndex player)
		{
			return IsNewKeyPress(Keys.Enter, controller, out player) ||
				IsNewButtonPress(Buttons.Start, controller, out player);
		}

		public bool IsBack(PlayerIndex? controller, out PlayerIndex player)
		{
			return IsNewKeyPress(Keys.Delete, controller, out player) ||
				IsNewButtonPress(Buttons.Back, controller, out player);
		}

		public bool IsUp(PlayerIndex? controller, out PlayerIndex player)
		{
			// Up fires from the arrow key, the D-pad or a left-stick push, and the stick path uses
			// the raw threshold test.
			return IsNewKeyPress(Keys.Up, controller, out player) ||
				IsNewButtonPress(Buttons.DPadUp, controller, out player) ||
				IsNewButtonPress(Buttons.LeftThumbstickUp, controller, out player);
		}

		public bool IsRight(PlayerIndex? controller, out PlayerIndex player)
		{
			return IsNewKeyPress(Keys.Right, controller, out player) ||
				IsNewButtonPress(Buttons.DPadRight, controller, out player) ||
				IsNewButtonPress(Buttons.LeftThumbstickRight, controller, out player);
		}

		public bool IsDown(PlayerIndex? controller, out PlayerIndex player)
		{
			return IsNewKeyPress(Keys.Down, controller, out player) ||
				IsNewButtonPress(Buttons.DPadDown, controller, out player) ||
				IsNewButtonPress(Buttons.LeftThumbstickDown, controller, out player);
		}

		public bool IsLeft(PlayerIndex? controller, out PlayerIndex player)
		{
			return IsNewKeyPress(Keys.Left, controller, out player) ||
				IsNewButtonPress(Buttons.DPadLeft, controller, out player) ||
				IsNewButtonPress(Buttons.LeftThumbstickLeft, controller, out player);
		}

		#region IMenuInputManager Members

		/// <summary>
		/// Same mapping as the public IsUp, but the reporting player is discarded.
		/// </summary>
		bool IMenuInputManager.IsUp(PlayerIndex? controller)
		{
			PlayerIndex player;
			return IsNewKeyPress(Keys.Up, controller, out player) ||
				IsNewButtonPress(Buttons.DPadUp, controller, out player) ||
				IsNewButtonPress(Buttons.LeftThumbstickUp, controller, out player);
		}

		bool IMenuInputManager.IsDown(PlayerIndex? controller)
		{
			PlayerIndex player;
			return IsNewKeyPress(Keys.Down, controller, out player) ||
				IsNewButtonPress(Buttons.DPadDown, controller, out player) ||
				IsNewButtonPress(Buttons.LeftThumbstickDown, controller, out player);
		}

		/// <summary>
		/// Uses the same A key and A button mapping as IsA and reports which player selected.
		/// </summary>
		bool IMenuInputManager.IsActivate(PlayerIndex? controller, out PlayerIndex selector)
		{
			return IsNewKeyPress(Keys.A, controller, out selector) ||
				IsNewButtonPress(Buttons.A, controller, out selector);
		}
		#endregion

		#region IDirectionInputManager Members

		bool IDirectionInputManager.IsUp(PlayerIndex? controller)
		{
			PlayerIndex player;
			return IsNewKeyPress(Keys.Up, controller, out player) ||
				IsNewButtonPress(Buttons.DPadUp, controller, out player) ||
				IsNewButtonPress(Buttons.LeftThumbstickUp, controller, out player);
		}

		bool IDirectionInputManager.IsDown(PlayerIndex? controller)
		{
			PlayerIndex player;
			return IsNewKeyPress(Keys.Down, controller, out player) ||
				IsNewButtonPress(Buttons.DPadDown, controller, out player) ||
				IsNewButtonPress(Buttons.LeftThumbstickDown, controller, out player);
		}

		bool IDirectionInputManager.IsLeft(PlayerIndex? controller)
		{
			PlayerIndex player;
			return IsNewKeyPress(Keys.Left, controller, out player) ||
				IsNewButtonPress(Buttons.DPadLeft, controller, out player) ||
				IsNewButtonPress(Buttons.LeftThumbstickLeft, controller, out player);
		}

		bool IDirectionInputManager.IsRight(PlayerIndex? controller)
		{
			PlayerIndex player;
			return IsNewKeyPress(Keys.Right, controller, out player) ||
				IsNewButtonPress(Buttons.DPadRight, controller, out player) ||
				IsNewButtonPress(Buttons.LeftThumbstickRight, controller, out player);
		}

		#endregion
	}
}
