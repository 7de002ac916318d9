/*
 * Rotates the transform about the z axis by the angle read from the zAngle curve. Reset and
 * Conclude snap to the first and last key values.
 */
using UnityEngine;
using System.Linq;

namespace Blaze
{
	public class RotateAfx : Afx<RotateAfx>
	{
		public AnimationCurve zAngle;
		public override bool forever { get { return zAngle.IsLooping(); } }
		public override float length { get { return zAngle.Length(); } }

		public RotateAfx Rotate()
		{
			StartAfx();
			return this;
		}

		public override void Reset()
		{
			base.Reset();
			// With no keys, FirstOrDefault returns a default Keyframe whose value is 0, giving a
			// zero angle.
			transform.rotation = Quaternion.Euler(0, 0, zAngle.keys.FirstOrDefault().value);
		}

		public override bool Conclude()
		{
			if (base.Conclude())
			{
                transform.rotation = Quaternion.Euler(0, 0, zAngle.keys.LastOrDefault().value);
				return true;
			}
			return false;
		}

		protected override void Set()
		{
			// Sets the world rotation outright, so any x or y rotation the object had is replaced
			// with zero.
			transform.rotation = Quaternion.Euler(0, 0, zAngle.Evaluate(elapsed));
		}
	}
}
