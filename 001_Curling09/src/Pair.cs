/*
 * Read-only pair of two values; the table uses it to store a bucket's row and column. The fields
 * serialize under short element names, and the properties are left out.
 */
using Microsoft.Xna.Framework.Content;

namespace Curling09
{
	public struct Pair<T1, T2>
	{
		[ContentSerializer(ElementName = "O")]
		T1 firstItem;
		[ContentSerializer(ElementName = "T")]
		T2 secondItem;

		[ContentSerializerIgnore]
		public T1 First
		{
			get
			{
				return this.firstItem;
			}
		}

		[ContentSerializerIgnore]
		public T2 Second
		{
			get
			{
				return this.secondItem;
			}
		}

		public Pair(T1 first, T2 second)
		{
			this.firstItem = first;
			this.secondItem = second;
		}

	}
}
