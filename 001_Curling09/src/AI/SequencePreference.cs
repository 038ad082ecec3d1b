namespace Curling09.AI
{
	/// <summary>
	/// Where the offered shots lie against the target. BehindTarget and InFrontOfTarget judge a
	/// shot by the end of its recorded path, where the stone comes to rest on an empty sheet,
	/// reached by following NextID from the matched point.
	/// </summary>
	public enum SequencePreference
	{
		/// <summary>
		/// The range preference alone orders the matches.
		/// </summary>
		None,
		/// <summary>
		/// The weight comes second: the first match at or past the target X leads, then the
		/// others alternately to either side, whatever the range preference's order.
		/// </summary>
		Second,
		/// <summary>
		/// Shots that come to rest behind the target first, then the others, each group in the
		/// range preference's order.
		/// </summary>
		BehindTarget,
		/// <summary>
		/// Shots that come to rest at the target, without passing it, first, then the others.
		/// </summary>
		InFrontOfTarget
	}
}
