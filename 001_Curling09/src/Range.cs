/*
 * Holds a lower and upper bound; Query treats Min as inclusive and Max as exclusive.
 */
using System;

namespace Curling09
{
	public class Range<T>
	{
		public T Min
		{
			get;
			set;
		}

		public T Max
		{
			get;
			set;
		}

		public Range()
			: base()
		{

		}

		public Range(T min, T max)
			: base()
		{
			this.Min = min;
			this.Max = max;
		}
	}	
}
