using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;


namespace Curling09.AI
{
	/// <summary>
	/// Holds one bucket's matches and returns their paths one at a time in the order chosen by the
	/// preferences.
	/// </summary>
	public class ShotInfoResults : IComparer<ShotInfoEntry>
	{
        internal Range<float> Range { get; set; }
        internal SequencePreference SequencePreference { get; set; }
        internal Vector2 TargetPosition { get; set; }
        internal PathType PathType { get; set; }
        internal RangePreference RangePreference { get; set; }
		internal List<ShotInfoEntry> Matches { get; private set; }

		bool hasPrepared;
		int nextIndex;
		int median;
		int right;
		int left;
		ShotInfoTable table;

        #region Private Methods

        //sort by velocity
        int IComparer<ShotInfoEntry>.Compare(ShotInfoEntry x, ShotInfoEntry y)
		{
			return x.LinearVelocity.CompareTo(y.LinearVelocity);
		}

		#endregion

		public ShotInfoResults(ShotInfoTable shotInfoTable)
			: base()
		{
			if(shotInfoTable == null)
			{
				throw new ArgumentNullException("shotInfoTable");
			}

			this.table = shotInfoTable;
			this.Matches = new List<ShotInfoEntry>();
		}

		/// <summary>
		/// The median is not reset here; Prepare sets it again before it is used.
		/// </summary>
		internal void Clear()
		{
			this.hasPrepared = false;
            this.nextIndex = left = right = 0;
            this.Range = null;
			this.Matches.Clear();
		}

		/// <summary>
		/// Next throws until this has run. PreferPosition always turns the preference into Median
		/// around the first match at or past the target X.
		/// </summary>
		internal void Prepare()
		{
            this.hasPrepared = true;			
			
			if(this.Matches.Count > 0)
			{
				if(this.SequencePreference == SequencePreference.PreferVelocity)
				{
					// Sorting by velocity makes Min and Max start at the slowest and fastest
					// match.
					this.Matches.Sort(this);
				}
				else if(this.SequencePreference == SequencePreference.PreferPosition)
				{
					this.RangePreference = RangePreference.Median;
				}

				switch(this.RangePreference)
				{
				case RangePreference.Min:
					this.nextIndex = 0; //reset the search position
					break;
				case RangePreference.Median:

					if(this.SequencePreference == SequencePreference.PreferPosition)
					{
						this.nextIndex = 0;
						while(this.nextIndex < this.Matches.Count)
						{
							if(this.Matches[nextIndex].X >= this.TargetPosition.X)
							{
								break;
							}
							this.nextIndex++;
						}

						// When every match lies left of the target, the last match is used as the
						// start.
						if(this.nextIndex == this.Matches.Count)
						{
							this.nextIndex -= 1;
						}
					}
					else
					{
						this.nextIndex = (int)(this.Matches.Count / 2);
					}

					// A start at index 0 has nothing to its left, so it falls back to walking
					// upward as Min.
					if(this.nextIndex == 0)
					{
						this.RangePreference = RangePreference.Min;
					}
					else if(this.nextIndex == this.Matches.Count)
					{
						this.RangePreference = RangePreference.Max;
					}
					else
					{
						this.median = this.nextIndex;
					}

					break;
				case RangePreference.Max:
					this.nextIndex = this.Matches.Count - 1; //reset the search position
					break;
				}

			}
		}

		/// <summary>
		/// Returns null once the walk leaves the list. The returned path comes from a shared pool
		/// of ten and is overwritten by later calls.
		/// </summary>
		public ShotInfoPath Next()
		{
			if(!this.hasPrepared)
			{
				throw new InvalidOperationException("Results have not been prepared");
			}

			ShotInfoPath path = null;

			if(this.nextIndex >= 0 && this.nextIndex < this.Matches.Count)
			{
				path = ShotInfoPath.ExistingInstance;
                path.PathType = this.PathType;

				ShotInfoEntry entry = this.Matches[this.nextIndex];
				path.ShotInfo = this.table.GetShotInfo(entry);

				path.Path.Clear();
				switch(this.PathType)
				{
				case PathType.All:
					entry = this.table.GetFirst(entry);

					// Collects the whole shot starting at its first point, whatever point matched.
					do
					{
						path.Path.Add(new Vector2(entry.X, entry.Y));

						ShotInfoEntry next = this.table.GetNext(entry);

						if(next == null)
						{
							break;
						}
						else
						{
							entry = next;
						}

					} while(true);

					break;
				case PathType.Backwards:
					
					// Walks from the matched point back to the first point, so the path is in
					// reverse order.
					do 
					{
						path.Path.Add(new Vector2(entry.X, entry.Y));

						ShotInfoEntry next = this.table.GetPrevious(entry);
						
						if(next == null)
						{
							break;
						}
						else
						{
							entry = next;
						}

					} while(true);

					break;
				case PathType.Forwards:

					do 
					{
						path.Path.Add(new Vector2(entry.X, entry.Y));

						ShotInfoEntry next = this.table.GetNext(entry);
						
						if(next == null)
						{
							break;
						}
						else
						{
							entry = next;
						}

					} while(true);

					break;
				}

				switch(this.RangePreference)
				{
				case RangePreference.Min:
					this.nextIndex += 1; //move the search position
					break;
				case RangePreference.Median:
					// Alternates sides around the median, for example 5, 6, 4, 7, 3, and moves to
					// one side when the other has no entries left.
					if(this.right > this.left)
					{
						if(this.median - this.left <= 0)
						{
							this.right += 1;
							this.nextIndex = this.median + this.right;
						}
						else
						{
							this.left += 1;
							this.nextIndex = this.median - this.left;
						}
					}
					else
					{
						if(this.median + this.right >= this.Matches.Count - 1)
						{
							this.left += 1;
							this.nextIndex = this.median - this.left;
						}
						else
						{
							this.right += 1;
							this.nextIndex = this.median + this.right;
						}
					}
					break;
				case RangePreference.Max:
					this.nextIndex -= 1; //move the search position
					break;
				}
			}

			return path;
		}
	}			
}
