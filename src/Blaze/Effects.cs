using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Blaze
{
	#region Effects

	/// <summary>
	///		Base type of all effects.
	/// </summary>
	[Serializable]
	public abstract class EffectBase
	{
		/// <summary>
		/// Public multicast delegate; OnUpdate appends to it and nothing here removes handlers, so
		/// repeated calls stack up.
		/// </summary>
		public Action UpdateHandler;

		/// <summary>
		///		How many seconds should we should delay executing the effect? Usefull when composing effects.
		/// </summary>
		[NonSerialized]
		public float delay;
		/// <summary>
		/// Run state, kept internal so only code in this assembly drives it.
		/// </summary>
		internal bool active;
		internal float elapsed;

        /// <summary>
        /// The effect's timeline is divided by speed; for example, a length of 2 s at speed 4 gives
        /// a duration of 0.5 s. A speed of zero makes duration infinite, or NaN when length is also
        /// zero.
        /// </summary>
        public float speed = 1;

		internal float _length;
		public event Action FinishHandler;
		public abstract bool forever { get; }
		public abstract float length { get; }

		protected EffectBase()
		{
		}

		/// <summary>
		/// Replaces every finish handler, whereas OnFinish appends to the existing ones.
		/// </summary>
		public void SetFinish(Action onFinish)
		{
			FinishHandler = onFinish;
		}



		/// <summary>
		/// Handlers move to the caller's delegate and are cleared here, so each one ends up
		/// attached once, to the new owner, instead of firing from both.
		/// </summary>
		public void TransferHandlerTo(ref Action handler)
		{
			handler += FinishHandler;
			FinishHandler = null;
		}

		/// <summary>
		/// Yields one frame at a time while the effect is active; it finishes at once if the effect
		/// is not running.
		/// </summary>
		public IEnumerator Wait()
		{
			while (active)
			{
				yield return null;
			}
		}

		/// <summary>
		///		Stops the effect prematurly.
		/// </summary>
		public void Stop()
		{
			// Handlers are dropped before deactivating, so a stopped effect never reports
			// finishing.
			FinishHandler = null;
			active = false;
		}

		public EffectBase Speed(float speed)
		{
			this.speed = speed;
			return this;
		}

		public EffectBase Delay(float delay)
		{
			this.delay = delay;
			return this;
		}
		public EffectBase OnFinish(Action handler)
		{
			FinishHandler += handler;
			return this;
		}
		public EffectBase OnUpdate(Action handler)
		{
			UpdateHandler += handler;
			return this;
		}

		/// <summary>
		///		How many seconds will this effect take to execute?
		/// </summary>
		public float duration { get { return length / speed; } }
	}

	/// <summary>
	///		Base type of all effects.
	/// </summary>
	[Serializable]
	public abstract class Effect<T> : EffectBase where T : Effect<T>
	{
		/// <summary>
		/// T is the concrete effect type, so the chainable methods return it. The new methods hide
		/// EffectBase's only when called through the derived type.
		/// </summary>
		protected Effect()
		{
		}

		/// <summary>
		///		Sets the speed. Time will pass faster for larger values.
		/// </summary>
		public new T Speed(float speed)
		{
			this.speed = speed;
			return (T)this;
		}

		/// <summary>
		///		Changes the speed to allow the effect to execute in the given duration.
		/// </summary>
		public T Duration(float duration)
		{
			// Uses the current length, so the curves must be set before this is called. Example: a
			// length of 2 with Duration(0.5) gives speed 4. A duration of zero gives infinite
			// speed.
			speed = length / duration;
			return (T)this;
		}

		/// <summary>
		///		Delays executing the effect for the given number of seconds.
		/// </summary>
		public new T Delay(float delay)
		{
			this.delay = delay;
			return (T)this;
		}
		public new T OnFinish(Action onFinish)
		{
			FinishHandler += onFinish;
			return (T)this;
		}
		public new T OnUpdate(Action onUpdate)
		{
			UpdateHandler += onUpdate;
			return (T)this;
		}
	}
	#endregion



	#region Standard effects

	#region Pop

	/// <summary>
	///		Scales an object up and allows it to oscillate during the animation, usually used for indicating success or failure.
	/// </summary>
	/// <see cref="Pop"/>
	[Serializable]
	public class Pop : Effect<Pop>
	{
		public AnimationCurve alpha;
		public AnimationCurve scale;
		public float amplitude = 1;

        internal AnimDirection direction;

		/// <summary>
		/// Loops if either curve loops; the length is the longer of the two curves.
		/// </summary>
		public override bool forever { get { return alpha.IsLooping() || scale.IsLooping(); } }
		public override float length { get { return Mathf.Max(alpha.Length(), scale.Length()); } }

        public Pop Amplitude(float amplitude)
        {
            this.amplitude = amplitude;
            return this;
        }
	}

	#endregion

	#region Fade

	/// <summary>
	///		Slowly modifies an object's alpha over time.
	/// </summary>
	/// <see cref="Fade"/>
	[Serializable]
	public class Fade : Effect<Fade>
	{
		public AnimationCurve alpha;

        internal AnimDirection direction;

		public override bool forever { get { return alpha.IsLooping(); } }
		public override float length { get { return alpha.Length(); } }
	}

	#endregion

	#region Zoom

	/// <summary>
	///		Scales an object up and down over time, apply different scales to it's X, Y, and Z axis.
	/// </summary>
	/// <see cref="Zoom"/>
	[Serializable]
	public class Zoom : Effect<Zoom>
	{
		public AnimationCurve scale;
        internal AnimDirection direction;
		public override bool forever { get { return scale.IsLooping(); } }
		public override float length { get { return scale.Length(); } }
	}

	#endregion

	#region ColorShift

	/// <summary>
	///		Modifies the color of an object over time.
	/// </summary>
	/// <see cref="ColorShift"/>
	[Serializable]
	public class ColorShift : Effect<ColorShift>
	{
		public AnimationCurve color;
		public Color from;
		public Color to;

        internal AnimDirection direction;

		public override bool forever { get { return color.IsLooping(); } }
		public override float length { get { return color.Length(); } }
	}

	#endregion

	#region Glow

	/// <summary>
	///		Varies the value of alpha on an objects color over time.
	/// </summary>
	/// <see cref="Glow"/>
	[Serializable]
	public class Glow : Effect<Glow>
	{
		public AnimationCurve alpha;
		public bool startOnWake;
		public override bool forever { get { return alpha.IsLooping(); } }
		public override float length { get { return alpha.Length(); } }
	}

	#endregion

	#region Pulsate

	/// <summary>
	///		Varies the scale of an object's X, Y, and Z axis over time.
	/// </summary>
	/// <see cref="Pulsate"/>
	[Serializable]
	public class Pulsate : Effect<Pulsate>
	{
		public AnimationCurve scale;
		public bool startOnWake;
		public override bool forever { get { return scale.IsLooping(); } }
		public override float length { get { return scale.Length(); } }
	}

	#endregion

	#region Move

	/// <summary>
	///		Moves an object over time.
	/// </summary>
	/// <see cref="Move"/>
	[Serializable]
	public class Move : Effect<Move>
	{
		public AnimationCurve position;
		public Vector3 from;
		public Vector3 to;
		public FrameOfReference frameOfReference;

        internal Vector3 delta;

		public override bool forever { get { return position.IsLooping(); } }
		public override float length { get { return position.Length(); } }
	}

	#endregion

	#region Fill

	/// <summary>
	///		Changes the value of a float field over time, usually used to change the fill of a radial UI image for progress bars and whatnot.
	/// </summary>
	/// <see cref="Fill"/>
	[Serializable]
	public class Fill : Effect<Fill>
	{
		public AnimationCurve fill;
		public float from;
		public float to;
		public override bool forever { get { return fill.IsLooping(); } }
		public override float length { get { return fill.Length(); } }
	}

	#endregion

	#region Text Reveal

	/// <summary>
	///		Progressively reveals the text of a text element over time.
	/// </summary>
	/// <see cref="TextReveal"/>
	[Serializable]
	public class TextReveal : Effect<TextReveal>
	{
		/// <summary>
		/// This field hides the inherited duration property. Through an EffectBase reference,
		/// duration still means length divided by speed, while this field is the unscaled length.
		/// </summary>
		public float duration;

        internal string textToReveal;
        internal int[] wordEnds;

		public override bool forever { get { return false; } }
		public override float length { get { return duration; } }
	}

	/// <summary>
	///		Increments a text element displaying numerical data by progressively counting up through the numbers until the final value is reached.
	/// </summary>
	/// <see cref="NumberIncrement"/>
	[Serializable]
	public class NumberIncrement : Effect<NumberIncrement>
	{
		/// <summary>
		/// Hides the inherited duration property as in TextReveal: through EffectBase, duration is
		/// this value divided by speed.
		/// </summary>
		public float duration;
		public string format;

        internal int from;
        internal int to;

        public override bool forever { get { return false; } }
		public override float length { get { return duration; } }
	}

	#endregion
	#endregion
}
