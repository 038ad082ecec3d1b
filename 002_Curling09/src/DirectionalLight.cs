/*
 * Holds a directional light's unit-length direction and its diffuse and specular colors, which are
 * white until set.
 */
using dadooGames;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Curling09
{
    public class DirectionalLight
    {
        Vector3 direction;

        public Vector3 Direction
        {
            get { return direction; }
            set
            {
                // value is a copy, so normalizing it leaves the caller's vector unchanged; a zero
                // vector gives NaN. Direction stays zero until it is first set.
                value.Normalize();
                direction = value;
            }
        }

        Color diffuseColor = Color.White;

        public Color DiffuseColor
        {
            get { return diffuseColor; }
            set { diffuseColor = value; }
        }

        Color specularColor = Color.White;

        public Color SpecularColor
        {
            get { return specularColor; }
            set { specularColor = value; }
        }
    }
}
