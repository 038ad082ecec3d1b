/*
 * Static class with one method whose body is empty.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using Curling09.AI;
using Curling09.Data;

namespace Curling09
{
	public static class PreLoad
	{
		public static void Perform()
		{
		}
	}
}
