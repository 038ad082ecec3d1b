using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace dadooGames.UI
{
    /// <summary>
    /// The base of a control that is placed at a position with a style: lists, previews and the
    /// controls a settings menu holds. A subclass loads its content and draws itself.
    /// </summary>
    public class Container
    {
        public Container()
        {
            Style = new Style();
        }

        public Style Style { get; private set; }

        /// <summary>
        /// The top-left corner of the control.
        /// </summary>
        public virtual Vector2 Position { get; set; }

        public ContentManager Content { get; set; }

        public GraphicsDevice GraphicsDevice { get; set; }

        /// <summary>
        /// Whether the control takes input and shows itself as active.
        /// </summary>
        public virtual bool Enabled { get; set; }

        /// <summary>
        /// Loads what the control draws with; a plain container has nothing to load.
        /// </summary>
        public virtual void LoadContent()
        {
        }

        /// <summary>
        /// Takes the control's input; a plain container takes none. A settings menu updates the
        /// control of its selected item this way.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
        }

        /// <summary>
        /// Draws the control; a plain container has nothing of its own to draw.
        /// </summary>
        public virtual void Draw(GameTime gameTime)
        {
        }
    }
}
