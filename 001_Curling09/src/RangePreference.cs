namespace Curling09
{
	public enum RangePreference
	{
		/// <summary>
		/// Min walks upward from index 0 and Max walks downward from the last index.
		/// </summary>
		Min,
		Median,
		Max		
	}

}
