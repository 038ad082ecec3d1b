/*
 * Reads the first value, then the second, and builds the pair through its constructor.
 */
using Microsoft.Xna.Framework.Content;

namespace Curling09
{
	public class PairReader<T1, T2> : ContentTypeReader<Pair<T1, T2>>
	{
		protected override Pair<T1, T2> Read(ContentReader input, Pair<T1, T2> existingInstance)
		{
			T1 first = input.ReadObject<T1>();
			T2 second = input.ReadObject<T2>();

			return new Pair<T1, T2>(first, second);
		}
	}
}
