using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace dadooGames.UI
{
    /// <summary>
    /// How a control looks and how much room it takes: font, colour, padding and margin (left, top,
    /// right, bottom in X, Y, Z, W), an optional fixed size, and its visibility, the opacity from 0
    /// (hidden) to 1 that everything it draws is faded by.
    /// </summary>
    public class Style
    {
        private float? visibility;

        public SpriteFont Font { get; set; }

        public Color ForeColor { get; set; }

        public Vector4 Padding { get; set; }

        public Vector4 Margin { get; set; }

        public int? Width { get; set; }

        public int? Height { get; set; }

        /// <summary>
        /// Until it is set, a style takes the visibility of the style it sits in (a dialog's label
        /// shows with its dialog), and a style that sits in none is hidden.
        /// </summary>
        public float Visibility
        {
            get
            {
                if (visibility.HasValue)
                    return visibility.Value;
                return Parent != null ? Parent.Visibility : 0f;
            }
            set { visibility = value; }
        }

        /// <summary>
        /// The style of the control this one is drawn in, if any.
        /// </summary>
        internal Style Parent { get; set; }
    }
}
