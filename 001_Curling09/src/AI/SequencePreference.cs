namespace Curling09.AI
{
	public enum SequencePreference
	{
		/// <summary>
		/// PreferPosition always overrides the range preference with Median.
		/// </summary>
		PreferVelocity,
		PreferPosition		
	}
}
