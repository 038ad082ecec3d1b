namespace Curling09
{
	/// <summary>
	/// Which weight the shot lookup offers first, judged by the stone's velocity where it reaches
	/// the target. Only velocities inside the shot type's range match, Strong aside.
	/// </summary>
	public enum RangePreference
	{
		/// <summary>
		/// No weight asked for: the lightest weight first, as Short, so a draw comes to rest at its
		/// target rather than sliding on.
		/// </summary>
		None,
		/// <summary>
		/// The middle weight first, then alternately one heavier and one lighter.
		/// </summary>
		CorrectWeight,
		/// <summary>
		/// The lightest weight first, walking upward.
		/// </summary>
		Short,
		/// <summary>
		/// As HouseTop, but the range's upper bound is lifted, so the heaviest weight the table
		/// holds comes first.
		/// </summary>
		Strong,
		/// <summary>
		/// The top of the range first, walking downward.
		/// </summary>
		HouseTop
	}

}
