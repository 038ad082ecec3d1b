using Curling09;
using Microsoft.Xna.Framework;

namespace dadooGames.UI
{
    /// <summary>
    /// A dialog whose content is its text, in the style's font and colour, wrapped to the box.
    /// </summary>
    public class TextDialog : ContentDialogBase
    {
        private readonly MultilineLabel text = new MultilineLabel();

        public string Text
        {
            get { return text.Text; }
            set { text.Text = value; }
        }

        protected override float SetMaximumContentWidth(float width)
        {
            text.Font = Style.Font;
            text.Dimensions = new Vector2(width, 0f);
            ContentWidth = text.ContentWidth;
            return text.ContentHeight;
        }

        protected override void SetContentPosition(Vector2 contentPosition)
        {
            text.Position = contentPosition;
        }

        protected override void DrawContent(GameTime gameTime)
        {
            text.ForeColor = Fade(Style.ForeColor);
            text.Draw(SpriteBatch);
        }
    }
}
