/*
 * Drives the game's menu, list, table and scroll-list controls with made-up key presses, then
 * checks the events they raise and the values they end on. Press fakes a fresh key press for
 * player one through the shared InputManager and runs one Update, so each test is a run of presses
 * followed by asserts. Grid is a small string table whose empty cells refuse selection; the table
 * test uses it. The scroll-list test waits in real time instead, pumping the timer and transition
 * managers until a message goes back to its pool.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using dadooGames;
using dadooGames.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Curling09.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// One default GameTime is passed to every Update and nothing here advances it, so the only
        /// waiting is done with real sleeps.
        /// </summary>
        static readonly GameTime Frame = new GameTime();

        /// <summary>
        /// Makes key a new press of player one, as InputManager.Update would, and runs a frame.
        /// </summary>
        static void Press(InputManager input, Keys key, Action<GameTime> update)
        {
            // An empty last state with the key down in the current one reads as a new press. If
            // the last state still held the key from an earlier Press, the controls would see it
            // as held and ignore it. Index 0 is player one.
            input.LastKeyboardStates[0] = new KeyboardState();
            input.CurrentKeyboardStates[0] = new KeyboardState(key);
            update(Frame);
        }

        /// <summary>
        /// Three cells by two, as AwardTable would hold them: empty cells can't be selected.
        /// </summary>
        class Grid : TableBase<string>
        {
            /// <summary>
            /// Cells fill by index, and the table test's moves show three to a row. So "a", "b" and
            /// "c" make the top row, "d" sits alone under "a", and the last two cells stay null.
            /// </summary>
            public Grid(params string[] cells)
                : base(3, 2)
            {
                for (int i = 0; i < cells.Length; i++)
                    this[i] = cells[i];
            }

            protected override Point MeasureCell(string cell)
            {
                return new Point(10, 10);
            }

            /// <summary>
            /// No test draws a Grid, so drawing fails loudly instead of rendering.
            /// </summary>
            protected override void DrawCellContent(GameTime gameTime, string content, ref Rectangle bounds, bool selected)
            {
                throw new NotSupportedException();
            }

            /// <summary>
            /// Adds a null check to the base rule, so the cursor skips the two empty cells of
            /// Grid("a", "b", "c", "d").
            /// </summary>
            protected override bool ValidateSelection(int column, int row)
            {
                return base.ValidateSelection(column, row) && this[column, row] != null;
            }
        }

        [Fact]
        public void Menu_lands_on_a_disabled_item_but_activates_only_enabled_ones()
        {
            InputManager input = new InputManager();
            PauseMenu menu = new PauseMenu { InputManager = input, Enabled = true };
            MenuItem quit = new MenuItem { Value = "Quit" };
            MenuItem locked = new MenuItem { Value = "Locked", Enabled = false };
            MenuItem options = new MenuItem { Value = "Options" };
            List<string> log = new List<string>();
            menu.SelectionChanged += (src, item) => log.Add("selected " + item.Value);
            menu.Navigation += (src, e) => log.Add("navigated");
            menu.Activated += (src, item) => log.Add("activated " + item.Value);
            menu.ActivationFailed += (src, item) => log.Add("failed " + item.Value);
            locked.Activated += (src, e) => log.Add("locked ran");
            options.Activated += (src, e) => log.Add("options ran");
            menu.AddItem(quit);
            menu.AddItem(locked);
            menu.AddItem(options);
            // Adding the first item selects it at once, and SelectionChanged fires for it before
            // any key is pressed.
            Assert.Same(quit, menu.SelectedItem);
            Assert.Equal(new[] { "selected Quit" }, log);
            log.Clear();

            // Down selects Locked even though it is disabled. A on it raises ActivationFailed, and
            // Locked's own Activated handler never runs.
            Press(input, Keys.Down, menu.Update);
            Press(input, Keys.A, menu.Update);
            Press(input, Keys.Down, menu.Update);
            Press(input, Keys.A, menu.Update);
            // Once activated, the menu activates nothing more until the activation is cleared.
            Press(input, Keys.A, menu.Update);
            // For each move, SelectionChanged comes before Navigation, and the menu's Activated
            // comes before the item's own handler.
            Assert.Equal(new[]
            {
                "selected Locked", "navigated", "failed Locked",
                "selected Options", "navigated", "activated Options", "options ran"
            }, log);
            // Controller reads player one, the pad whose presses drove the menu.
            Assert.Equal(PlayerIndex.One, menu.Controller);

            log.Clear();
            menu.ClearActivation();
            // Down from Options, the last item, lands on Quit, though no wrap flag is set on this
            // menu.
            Press(input, Keys.Down, menu.Update);
            Press(input, Keys.A, menu.Update);
            Assert.Equal(new[] { "selected Quit", "navigated", "activated Quit" }, log);
        }

        [Fact]
        public void Single_select_list_steps_its_value_and_stops_or_wraps_at_the_ends()
        {
            InputManager input = new InputManager();
            TextSingleSelectList<int> list = new TextSingleSelectList<int> { InputManager = input, Enabled = true };
            list.AddItem(1, "1");
            list.AddItem(2, "2");
            list.AddItem(3, "3");
            list.SelectedValue = 2;
            int changes = 0;
            // Subscribed after SelectedValue is set to 2, so that assignment isn't counted.
            list.SelectionChanged += (s, e) => changes++;

            Press(input, Keys.Right, list.Update);
            Assert.Equal(3, list.SelectedValue);
            // At the last value a Right without wrap changes nothing and raises no event, so
            // changes stays at 1.
            Press(input, Keys.Right, list.Update);
            Assert.Equal(3, list.SelectedValue);
            Assert.Equal(1, changes);

            list.AllowInputWrap = true;
            // With wrap on, Right from 3 goes round to 1 and Left from 1 goes back to 3. That is
            // two more changes, three in all.
            Press(input, Keys.Right, list.Update);
            Assert.Equal(1, list.SelectedValue);
            Press(input, Keys.Left, list.Update);
            Assert.Equal(3, list.SelectedValue);
            Assert.Equal(3, changes);

            list.Enabled = false;
            // A disabled list ignores the press and keeps 3.
            Press(input, Keys.Left, list.Update);
            Assert.Equal(3, list.SelectedValue);
        }

        [Fact]
        public void Settings_menu_hands_left_and_right_to_the_selected_items_list_only()
        {
            InputManager input = new InputManager();
            SettingsMenu menu = new SettingsMenu { InputManager = input, Enabled = true };
            // Neither list is enabled here. The first Right still changes Ends, so the menu
            // enables its selected item's list by itself.
            TextSingleSelectList<int> ends = new TextSingleSelectList<int> { InputManager = input };
            TextSingleSelectList<int> stones = new TextSingleSelectList<int> { InputManager = input };
            foreach (TextSingleSelectList<int> list in new[] { ends, stones })
            {
                list.AddItem(1, "1");
                list.AddItem(2, "2");
            }
            menu.AddItem(new ContainerMenuItem { Value = "Ends", Container = ends });
            menu.AddItem(new ContainerMenuItem { Value = "Stones", Container = stones });

            Press(input, Keys.Right, menu.Update);
            Assert.Equal(2, ends.SelectedValue);
            Assert.Equal(1, stones.SelectedValue);

            // Moving to Stones switches Ends' list off and Stones' on, so the next Right reaches
            // only Stones.
            Press(input, Keys.Down, menu.Update);
            Assert.False(ends.Enabled);
            Assert.True(stones.Enabled);
            Press(input, Keys.Right, menu.Update);
            Assert.Equal(2, ends.SelectedValue);
            Assert.Equal(2, stones.SelectedValue);

            // Switching the menu off switches off the list being edited with it.
            menu.SetEnabled(false);
            Assert.False(stones.Enabled);
        }

        [Fact]
        public void Table_cursor_skips_cells_it_cannot_select_and_wraps_round()
        {
            InputManager input = new InputManager();
            Grid table = new Grid("a", "b", "c", "d") { InputManager = input, Enabled = true };
            List<string> cells = new List<string>();
            table.SelectedCellChanged += (t, cell) => cells.Add(cell);

            // ClearSelection puts the cursor on "a", the first logged cell. Right then moves to
            // "b", and Down stays put.
            table.ClearSelection();
            Press(input, Keys.Right, table.Update);
            Press(input, Keys.Down, table.Update);
            // Only empty cells lie below b, so the cursor stays.
            Assert.Equal(new[] { "a", "b" }, cells);

            table.AllowInputWrap = true;
            // With wrap on, Left from "b" reaches "a", and Left again goes round the top row to
            // "c".
            Press(input, Keys.Left, table.Update);
            Press(input, Keys.Left, table.Update);
            // Below c lie only empty cells, and going round comes back to c: no move.
            Press(input, Keys.Down, table.Update);
            // Right from "c" wraps to "a", and Down reaches "d". Right from "d" finds only empty
            // cells and comes back to it, so nothing is logged. Up then returns to "a".
            Press(input, Keys.Right, table.Update);
            Press(input, Keys.Down, table.Update);
            Press(input, Keys.Right, table.Update);
            Press(input, Keys.Up, table.Update);
            Assert.Equal(new[] { "a", "b", "a", "c", "a", "d", "a" }, cells);
        }

        [Fact]
        public void Scroll_list_stacks_pooled_messages_and_hands_each_back_once_faded()
        {
            TransitionManager transitions = new TransitionManager();
            TimerManager timers = new TimerManager();
            ScrollListBase list = new DownwardsScrollList(300, 30)
            {
                TransitionManager = transitions,
                TimerManager = timers,
                ItemHeight = 10,
                Position = new Vector2(0, 100)
            };
            // A pool of two items. Both are taken, so the first is handed out again only once the
            // list gives it back.
            Pool<TextScrollListItem> pool = new Pool<TextScrollListItem>(2);
            TextScrollListItem first = pool.Instance;
            list.AddItem(first);
            // Staggers the two messages so the first runs out while the second is still live.
            Thread.Sleep(150);
            TextScrollListItem second = pool.Instance;
            list.AddItem(second);
            Assert.NotSame(first, second);

            list.Update(Frame);
            // The older message keeps the list's Position, and the newer one sits one ItemHeight
            // above it, at y 90.
            Assert.Equal(new Vector2(0, 100), first.Position);
            Assert.Equal(new Vector2(0, 90), second.Position);
            Assert.Equal(10, second.Height);

            // The first message expires, fades out and leaves; the second takes its line.
            Stopwatch clock = Stopwatch.StartNew();
            // IsAlive is read through IPoolable. The two-second cap ends the loop, and lets the
            // asserts fail, if the first message never leaves.
            while (((IPoolable)first).IsAlive && clock.ElapsedMilliseconds < 2000)
            {
                Thread.Sleep(5);
                timers.Update();
                transitions.Update();
                list.Update(Frame);
            }

            Assert.True(first.IsExpiring);
            Assert.False(second.IsExpiring);
            Assert.Equal(new Vector2(0, 100), second.Position);
            // The pool's next instance is the first item again, so the list handed it back after
            // it faded.
            Assert.Same(first, pool.Instance);
        }
    }
}
