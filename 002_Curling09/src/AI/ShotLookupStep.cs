/*
 * Turns a target point on the sheet into a concrete shot by querying the manager's shot table.
 * Subclasses supply the shot type, the range and sequence preferences, and a target, and a caller
 * can override that target through TargetPosition. PerformAction transforms the target, converts
 * it to shot-table coordinates, walks the returned paths in order, and stores the first one that
 * passes the cover test in the current decision's Result. DrawStep fixes draw settings, and
 * DrawInsideTargetStone sweeps a grid of draw targets around the button, sized from the button's
 * distance to a given stone.
 */
using System;
using Microsoft.Xna.Framework;
using dadooGames.AI;

namespace Curling09.AI
{
	public abstract class ShotLookupStep : StepBase
	{
		protected abstract ShotType ShotType { get; }
		protected abstract RangePreference RangePreference { get; }
		protected abstract SequencePreference SequencePreference { get; }
		
		protected abstract void DetermineTarget(out Vector2 position);
		protected virtual RotationDirection RotationDirection { get { return RotationDirection.Either; } }
		/// <summary>
		/// A threshold of 1 or more skips the cover test entirely.
		/// </summary>
		protected virtual float CoverThreshold { get { return 0.05f; } }
		protected virtual float CoverIgnoreStones { get { return 0; } }

		protected TraditionalMatchManager Manager { get { return AIUtilities.CurrentDecision.Manager; } }
		/// <summary>
		/// When set, this wins over DetermineTarget.
		/// </summary>
		public Vector2? TargetPosition { get; set; }

		/// <summary>
		/// Override to transform the startegy-specific position into a position that works for Tuck-Ins, etc.
		/// </summary>
		protected virtual void TransformTarget(ref Vector2 position)
		{
		}

		public override bool Validate()
		{
			return true;
		}

		public override bool PerformAction()
		{
			var manager = Manager;
			Vector2 target;
			if (TargetPosition != null)
				target = TargetPosition.Value;
			else
				DetermineTarget(out target);
			// TransformTarget works in sheet coordinates, so it runs before the conversion to
			// table coordinates.
			TransformTarget(ref target);
			manager.ConvertToShotTablePosition(target, out target);
			var range = manager.GetShotTypeVelocityRange(ShotType);
			// The query always asks for swung paths.
			var results = manager.ShotInfoTable.Query(target, range, RangePreference, PathType.Swung, RotationDirection, SequencePreference);
			bool success = false;
			if (results != null)
			{
				ShotInfoPath path;
				// The first path passing the test wins. Result is written only on success, so a
				// failed lookup leaves any earlier Result in place.
				while ((path = results.Next()) != null)
				{
					// If we've required the playability of a shot specify 1.0 and
					// we won't perform the cover test, otherwise always perform the test.
					if (CoverThreshold >= 1 || AIUtilities.CoverTest(path, manager.CoverMap, CoverThreshold, ShotType, CoverIgnoreStones))
					{
						AIUtilities.CurrentDecision.Result = path.ShotInfo;
						success = true;
						break;
					}
				}
			}
			return success;
		}
	}

	public abstract class DrawStep : ShotLookupStep
	{
		protected override ShotType ShotType { get { return ShotType.Draw; } }
		protected override RangePreference RangePreference { get { return RangePreference.None; } }
		protected override SequencePreference SequencePreference { get { return SequencePreference.None; } }
		protected override float CoverThreshold { get { return 0; } }
	}

	public class DrawInsideTargetStone : DrawStep
	{
		/// <summary>
		/// Validate computes this and PerformAction reuses it, so Validate must run first.
		/// </summary>
		protected float extent;
		protected virtual DrawStep Action { get; private set; }

		public DrawInsideTargetStone()
		{
			Action = new DrawTarget();
		}

		protected override void DetermineTarget(out Vector2 position)
		{
			// This type only works with an explicit TargetPosition. Validate rejects a null
			// target, and PerformAction never calls this method.
			throw new InvalidOperationException();
		}

		public override bool Validate()
		{
			bool retVal = true;
			if (TargetPosition == null)
				retVal = false;
			else
			{
				var manager = AIUtilities.CurrentDecision.Manager;
				var offset = manager.Button - TargetPosition.Value;

				// This is the distance divided by √2. For an offset of (6, 8) the distance is 10,
				// so the extent is about 7.07, the half-width of a square whose corners lie at
				// that distance.
				extent = (float)(Math.Sqrt((Math.Pow(offset.X, 2d) + Math.Pow(offset.Y, 2d)) / 2d));
				// Don't bother if we're extremely close to the target stone
				if (extent < 2.4f)
					retVal = false;
				else
				{
					Action.TargetPosition = TargetPosition.Value;
					retVal = Action.Validate();
				}
			}

			return retVal;
		}

		public override bool PerformAction()
		{
			// For an extent of 7.07, 14.14 / 4.8 truncates to 2, giving a 2×2 grid. The sweep
			// starts at Button + (extent, -extent), steps X by -4.8 within a row and Y by +4.8
			// between rows, and stops at the first target that can be drawn.
			var segments = (int)Math.Max(1, extent * 2 / 4.8f);
			var target = Manager.Button;
			target.X += extent;
			target.Y -= extent;
			for (var j = 0; j < segments; j++)
			{
				// X is reset at the start of each row so that every row spans the same columns.
				target.X = Manager.Button.X + extent;
				for (var i = 0; i < segments; i++)
				{
					Action.TargetPosition = target;
					if (Action.PerformAction())
					{
						return true;
					}
					target.X -= 4.8f;
				}
				target.Y += 4.8f;
			}
			return false;
		}
	}
}
