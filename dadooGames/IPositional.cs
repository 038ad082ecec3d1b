using Microsoft.Xna.Framework;

namespace dadooGames
{
    /// <summary>
    /// Something drawn at a screen position.
    /// </summary>
    public interface IPositional
    {
        Vector2 Position { get; set; }
    }
}
