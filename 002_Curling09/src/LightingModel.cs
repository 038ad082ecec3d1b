/*
 * Keeps an ambient color, black by default, and up to one directional light, and writes them into
 * an effect's lighting parameters.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Curling09
{
	public class LightingModel
	{
		public const int MAX_DIRECTIONAL_LIGHTS = 1;

		private Color ambientColor = new Color(0x00, 0x00, 0x00);
		private List<DirectionalLight> directionalLights;

		public Color AmbientColor
		{
			get { return ambientColor; }
			set { ambientColor = value; }
		}

		public LightingModel()
		{
			directionalLights = new List<DirectionalLight>();
		}

		public void Add(DirectionalLight light)
		{
			// A second light throws, because MAX_DIRECTIONAL_LIGHTS is 1.
			if (directionalLights.Count >= MAX_DIRECTIONAL_LIGHTS)
				throw new ArgumentOutOfRangeException();

			directionalLights.Add(light);
		}

		public void Apply(Effect effect)
		{
			effect.Parameters["AmbientLightColor"].SetValue(AmbientColor.ToVector3());

			// With no light added, only ambient is set, and the effect keeps whatever light values
			// it already held.
			if (directionalLights.Count > 0)
			{
				effect.Parameters["DirLight0Direction"].SetValue(directionalLights[0].Direction);
				effect.Parameters["DirLight0DiffuseColor"].SetValue(directionalLights[0].DiffuseColor.ToVector3());
				effect.Parameters["DirLight0SpecularColor"].SetValue(directionalLights[0].SpecularColor.ToVector3());
			}
		}
	}
}
