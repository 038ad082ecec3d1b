/*
 * Tests of the dadooGames.UI controls: multiline label wrapping, sprite sheet frame rectangles,
 * dialog layout and slideshow stepping. Fonts, textures and the game come from TestGame.Run, so
 * content loads on the game's thread, while the controls are built and laid out on the test's
 * thread. Each test gets a fresh instance, so the constructor fetches the game and font for every
 * test. Laid gives every dialog the same style, so the tests' expected sizes are sums of its
 * 15-unit padding and spacing and the font's LineSpacing.
 */
using System;
using dadooGames.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Curling09.Tests
{
    public class UiTests
    {
        readonly Game game;
        readonly SpriteFont font;

        public UiTests()
        {
            // The shared game, fetched on its own thread; only its GraphicsDevice is used, by Laid
            // and by the title-safe check.
            game = TestGame.Run(g => (Game)g);
            font = TestGame.Run(g => g.Content.Load<SpriteFont>("Fonts/information"));
        }

        MultilineLabel Wrapped(string text, float width)
        {
            MultilineLabel label = new MultilineLabel();
            label.Font = font;
            // Only the width matters here, as the wrap width; a zero width, as one test shows,
            // leaves the text on a single line.
            label.Dimensions = new Vector2(width, 0f);
            label.Text = text;
            return label;
        }

        ImageLabel Label(string image, string text)
        {
            ImageLabel label = new ImageLabel();
            // The texture is loaded through Run because content loads on the game's thread.
            label.Image = TestGame.Run(g => g.Content.Load<Texture2D>(image));
            label.Text = text;
            label.Spacing = 5;
            label.Style.Font = font;
            return label;
        }

        /// <summary>
        /// Padding 15 on every side and Spacing 15 between the text and the labels give the 15s in
        /// the expected bounds; Width 400 is the dialog's width before layout.
        /// </summary>
        T Laid<T>(T dialog) where T : ContentDialogBase
        {
            dialog.GraphicsDevice = game.GraphicsDevice;
            dialog.Style.Font = font;
            dialog.Style.Padding = new Vector4(15f);
            dialog.Style.Width = 400;
            dialog.Style.Visibility = 1f;
            dialog.Spacing = 15;
            dialog.RightAlignLabels = true;
            // Layout must come last, after every style value is set, or the bounds the tests read
            // would not reflect them.
            dialog.PerformLayout();
            return dialog;
        }

        [Fact]
        public void Multiline_label_wraps_between_words_to_its_width()
        {
            // A width of exactly "one two" fits those two words, so "three" must start a second
            // line: two lines, and a content width equal to the label's.
            float width = font.MeasureString("one two").X;

            MultilineLabel label = Wrapped("one two three", width);
            Assert.Equal(2 * font.LineSpacing, label.ContentHeight);
            Assert.Equal(width, label.ContentWidth);

            Assert.Equal(font.LineSpacing, Wrapped("one two three", 0f).ContentHeight);
            // A word wider than the label keeps a line of its own rather than being cut.
            Assert.Equal(2 * font.LineSpacing, Wrapped("one threethreethree", width).ContentHeight);
        }

        [Fact]
        public void Multiline_label_starts_a_line_at_each_break_and_keeps_a_trailing_one()
        {
            // Both "\r\n" and "\n" count as one break, and the trailing break still adds an empty
            // line.
            Assert.Equal(2 * font.LineSpacing, Wrapped("one\r\ntwo", 1000f).ContentHeight);
            // The end-of-end dialog adds a trailing break to leave a line for its countdown.
            Assert.Equal(2 * font.LineSpacing, Wrapped("one\n", 1000f).ContentHeight);
            Assert.Equal(0f, Wrapped(null, 1000f).ContentHeight);
        }

        [Fact]
        public void Sprite_sheet_numbers_its_frames_left_to_right_then_down()
        {
            SpriteSheetData medals = new SpriteSheetData(TestGame.Run(g => g.Content.Load<Texture2D>("medals")), 64, 68);
            Assert.Equal(20, medals.Count);
            Assert.Equal(new Rectangle(3 * 64, 0, 64, 68), medals[3]);

            using (Texture2D grid = TestGame.Run(g => new Texture2D(g.GraphicsDevice, 66, 44)))
            {
                // A 66 by 44 texture in 22-unit cells is 3 columns by 2 rows, 6 frames; frame 4 is
                // row 4 / 3 = 1 and column 4 % 3 = 1, so it starts at (22, 22).
                SpriteSheetData cells = new SpriteSheetData(grid, 22, 22);
                Assert.Equal(6, cells.Count);
                Assert.Equal(new Rectangle(22, 22, 22, 22), cells[4]);
            }
        }

        [Fact]
        public void Confirm_dialog_shows_accept_then_cancel_along_its_bottom_right()
        {
            ConfirmDialog dialog = new ConfirmDialog();
            dialog.Text = "Quit the match?";
            dialog.AcceptLabel = Label("button-A", "Yes");
            dialog.AcceptLabel.Style.Margin = new Vector4(0f, 0f, 15f, 0f);
            dialog.CancelLabel = Label("button-B", "No");
            Laid(dialog);

            Rectangle bounds = dialog.Bounds;
            ImageLabel accept = dialog.AcceptLabel, cancel = dialog.CancelLabel;
            Assert.Equal(new[] { accept, cancel }, dialog.Labels);
            // The cancel label's right edge sits one padding (15) inside the dialog's right edge,
            // and accept ends where cancel begins.
            Assert.Equal(bounds.Right - 15f, cancel.Position.X + cancel.Style.Width.Value);
            Assert.Equal(cancel.Position.X, accept.Position.X + accept.Style.Width.Value);
            Assert.Equal(bounds.Bottom - 15f, cancel.Position.Y + cancel.Style.Height.Value);
            Assert.Equal(accept.Position.Y, cancel.Position.Y);
            // The text takes one line above the labels, Spacing apart.
            Assert.Equal(15 + font.LineSpacing + 15 + cancel.Style.Height.Value + 15, bounds.Height);

            Rectangle area = game.GraphicsDevice.Viewport.TitleSafeArea;
            // The centre may fall one unit short of the safe area's centre, which allows for
            // integer rounding of the dialog's position.
            Assert.InRange(bounds.Center.X, area.Center.X - 1, area.Center.X);
            Assert.InRange(bounds.Center.Y, area.Center.Y - 1, area.Center.Y);
        }

        [Fact]
        public void Dialog_label_shows_with_its_dialog_unless_its_visibility_is_set()
        {
            ImageLabel dismiss = Label("button-A", "OK");
            // A new label starts invisible, which is why layout has something to change.
            Assert.Equal(0f, dismiss.Style.Visibility);

            TextDialog dialog = new TextDialog();
            dialog.Text = "Wait";
            ImageLabel next = Label("button-back", "Next");
            next.Style.Visibility = 0.5f;
            dialog.AddLabel(dismiss);
            dialog.AddLabel(next);
            Laid(dialog);

            Assert.Equal(1f, dismiss.Style.Visibility);
            Assert.Equal(0.5f, next.Style.Visibility);
        }

        [Fact]
        public void Image_dialog_shrinks_to_its_image_and_scales_down_a_wider_one()
        {
            ImageDialog dialog = new ImageDialog();
            dialog.Image = TestGame.Run(g => g.Content.Load<Texture2D>("spinner"));
            dialog.ShrinkToFit = true;
            Laid(dialog);
            // Shrunk to fit, the dialog is the 64-unit image plus 15 of padding on each side, 94
            // both ways.
            Assert.Equal(new Point(15 + 64 + 15, 15 + 64 + 15), dialog.Bounds.Size);

            dialog.ShrinkToFit = false;
            dialog.Style.Width = 15 + 32 + 15;
            dialog.PerformLayout();
            // A width of 62 leaves 32 for the image; the height of 62 shows the square image was
            // scaled to 32 in both directions.
            Assert.Equal(15 + 32 + 15, dialog.Bounds.Height);
        }

        [Fact]
        public void Slideshow_steps_within_its_slides_and_reports_each_change()
        {
            SlideshowDialog dialog = new SlideshowDialog();
            Texture2D slide = TestGame.Run(g => g.Content.Load<Texture2D>("spinner"));
            dialog.AddSlide(slide);
            dialog.AddSlide(slide);
            int changes = 0;
            dialog.CurrentIndexChanged += (sender, e) => changes++;

            // At the first slide there is nothing before it, so this returns false and raises no
            // change; only the two moves that succeed are counted.
            Assert.False(dialog.PreviousSlide());
            Assert.True(dialog.NextSlide());
            Assert.Equal(1, dialog.CurrentIndex);
            Assert.False(dialog.NextSlide());
            Assert.Equal(1, dialog.CurrentIndex);
            Assert.True(dialog.PreviousSlide());
            Assert.Equal(0, dialog.CurrentIndex);
            Assert.Equal(2, changes);
        }
    }
}
