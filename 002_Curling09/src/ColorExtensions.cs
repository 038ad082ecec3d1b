using Microsoft.Xna.Framework;

namespace Curling09
{
    public static class ColorExtensions
    {
        /// <summary>
        /// The same colour with its alpha set to the given opacity (0 to 1, clamped).
        /// </summary>
        public static Color WithAlpha(this Color color, float alpha)
        {
            return new Color(color, alpha);
        }
    }
}
