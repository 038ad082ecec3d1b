/*
 * Holds surface colors, specular power and transparency, and writes them into an effect's
 * parameters. The defaults are white diffuse and specular, black emissive, power 16 and fully
 * opaque.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Curling09
{
	public class Material
	{
		private Color diffuseColor = Color.White;
		private Color emissiveColor = Color.Black;
		private Color specularColor = Color.White;
		private float specularPower = 16;
		private float alpha = 1;

		public Color DiffuseColor
		{
			get { return diffuseColor; }
			set { diffuseColor = value; }
		}

		public Color EmissiveColor
		{
			get { return emissiveColor; }
			set { emissiveColor = value; }
		}

		public Color SpecularColor
		{
			get { return specularColor; }
			set { specularColor = value; }
		}

		public float SpecularPower
		{
			get { return specularPower; }
			set { specularPower = value; }
		}

		public float Alpha
		{
			get { return alpha; }
			// Clamped to 0..1, so 1.5 is stored as 1 and -0.2 as 0.
			set { alpha = MathHelper.Clamp(value, 0, 1); }
		}

		public void Apply(Effect effect)
		{
			effect.Parameters["Alpha"].SetValue(Alpha);
			// Colors are passed as Vector3, so their own alpha is dropped; only Alpha sets
			// transparency.
			effect.Parameters["DiffuseColor"].SetValue(DiffuseColor.ToVector3());
			effect.Parameters["EmissiveColor"].SetValue(EmissiveColor.ToVector3());
			effect.Parameters["SpecularColor"].SetValue(SpecularColor.ToVector3());
			effect.Parameters["SpecularPower"].SetValue(SpecularPower);
		}
	}
}
