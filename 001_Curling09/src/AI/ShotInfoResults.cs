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
		ShotInfoTable table;
		List<ShotInfoEntry> ordered = new List<ShotInfoEntry>();

        #region Private Methods

        //sort by velocity
        int IComparer<ShotInfoEntry>.Compare(ShotInfoEntry x, ShotInfoEntry y)
		{
			return x.LinearVelocity.CompareTo(y.LinearVelocity);
		}

		/// <summary>
		/// Alternates sides around the start, for example 5, 6, 4, 7, 3, and moves to one side
		/// when the other has no entries left.
		/// </summary>
		void Alternate(int start)
		{
			this.ordered.Clear();
			this.ordered.Add(this.Matches[start]);
			for(int step = 1; this.ordered.Count < this.Matches.Count; step++)
			{
				if(start + step < this.Matches.Count)
				{
					this.ordered.Add(this.Matches[start + step]);
				}
				if(start - step >= 0)
				{
					this.ordered.Add(this.Matches[start - step]);
				}
			}
			this.Matches.Clear();
			this.Matches.AddRange(this.ordered);
		}

		/// <summary>
		/// Moves the shots that rest on the wanted side of the target to the front, keeping the
		/// order within each group. A shot rests behind the target when the last point of its path
		/// lies past the target's Y; a shot that stops in the target's bucket does not.
		/// </summary>
		void Partition(bool behindFirst)
		{
			this.ordered.Clear();
			foreach(ShotInfoEntry entry in this.Matches)
			{
				if((this.table.GetLast(entry).Y > this.TargetPosition.Y) == behindFirst)
				{
					this.ordered.Add(entry);
				}
			}
			foreach(ShotInfoEntry entry in this.Matches)
			{
				if((this.table.GetLast(entry).Y > this.TargetPosition.Y) != behindFirst)
				{
					this.ordered.Add(entry);
				}
			}
			this.Matches.Clear();
			this.Matches.AddRange(this.ordered);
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

		internal void Clear()
		{
			this.hasPrepared = false;
            this.nextIndex = 0;
            this.Range = null;
			this.Matches.Clear();
		}

		/// <summary>
		/// Next throws until this has run. Puts the matches in the order Next hands them out:
		/// Second walks around the target X, the other sequence preferences order by weight as the
		/// range preference asks and then put the wanted side of the target first.
		/// </summary>
		internal void Prepare()
		{
            this.hasPrepared = true;
			this.nextIndex = 0; //reset the search position

			if(this.Matches.Count > 0)
			{
				if(this.SequencePreference == SequencePreference.Second)
				{
					// The bucket is sorted by X, so the walk starts at the first match at or past
					// the target X.
					int start = 0;
					while(start < this.Matches.Count && this.Matches[start].X < this.TargetPosition.X)
					{
						start++;
					}

					// When every match lies left of the target, the last match is used as the
					// start.
					if(start == this.Matches.Count)
					{
						start -= 1;
					}
					this.Alternate(start);
				}
				else
				{
					// Sorting by velocity puts the slowest match first and the fastest last.
					this.Matches.Sort(this);

					switch(this.RangePreference)
					{
					case RangePreference.CorrectWeight:
						this.Alternate(this.Matches.Count / 2);
						break;
					case RangePreference.Strong:
					case RangePreference.HouseTop:
						this.Matches.Reverse();
						break;
					}

					if(this.SequencePreference != SequencePreference.None)
					{
						this.Partition(this.SequencePreference == SequencePreference.BehindTarget);
					}
				}
			}
		}

		/// <summary>
		/// Returns null once every match has been handed out. The returned path comes from a
		/// shared pool of ten and is overwritten by later calls.
		/// </summary>
		public ShotInfoPath Next()
		{
			if(!this.hasPrepared)
			{
				throw new InvalidOperationException("Results have not been prepared");
			}

			ShotInfoPath path = null;

			if(this.nextIndex < this.Matches.Count)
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
				case PathType.Backwards: // and Swung, the same walk
					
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

				this.nextIndex += 1; //move the search position
			}

			return path;
		}
	}			
}
