/*
 * Extension methods that start, stop and finish animations on any GameObject or Component by
 * routing each call to an Animatable component on that object. GetAnimatable is the single entry
 * point: it returns the existing Animatable or adds one, seeding the new one from a scene object
 * named "AnimationDefaults" when that object exists. Component overloads forward to their
 * gameObject, and GameObject overloads fetch the Animatable and call the method of the same name
 * on it. Every call, stop calls included, can therefore add an Animatable to an object that had
 * none.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Blaze
{
	public static class AnimatableExtensions
	{
		/// <summary>
		/// Looks up the Animatable and adds one only when missing, so defaults are copied once per
		/// object; an Animatable that already exists keeps whatever settings it has.
		/// </summary>
		public static Animatable GetAnimatable(this GameObject gameObject)
		{
            var animatable = gameObject.GetComponent<Animatable>();
            if (animatable == null)
            {
                // When no defaults object is found, the new component keeps its own field
                // initializers.
                animatable = gameObject.AddComponent<Animatable>();
                // GameObject.Find is a name search over active scene objects, and it runs each
                // time a new Animatable is added, not once.
                var animatableSource = GameObject.Find("AnimationDefaults");
                if (animatableSource != null)
                {
                    var animatableDefaults = animatableSource.GetComponent<Animatable>();
                    // Curves are cloned because AnimationCurve is a reference type; sharing it
                    // would let a change to one object's curve alter the defaults and every other
                    // object seeded from them.
                    animatable.pop.alpha = CloneAnimationCurve(animatableDefaults.pop.alpha);
                    animatable.pop.scale = CloneAnimationCurve(animatableDefaults.pop.scale);
                    // Numbers, colors, vectors, enums, flags and format strings are copied
                    // directly, since assigning them leaves nothing shared that could be changed
                    // through the other object.
                    animatable.pop.amplitude = animatableDefaults.pop.amplitude;
                    animatable.pop.speed = animatableDefaults.pop.speed;
                    animatable.fade.alpha = CloneAnimationCurve(animatableDefaults.fade.alpha);
                    animatable.fade.speed = animatableDefaults.fade.speed;
                    animatable.zoom.scale = CloneAnimationCurve(animatableDefaults.zoom.scale);
                    animatable.zoom.speed = animatableDefaults.zoom.speed;
                    animatable.colorShift.color = CloneAnimationCurve(animatableDefaults.colorShift.color);
                    animatable.colorShift.speed = animatableDefaults.colorShift.speed;
                    animatable.colorShift.from = animatableDefaults.colorShift.from;
                    animatable.colorShift.to = animatableDefaults.colorShift.to;
                    animatable.glow.alpha = CloneAnimationCurve(animatableDefaults.glow.alpha);
                    animatable.glow.speed = animatableDefaults.glow.speed;
                    animatable.glow.startOnWake = animatableDefaults.glow.startOnWake;
                    animatable.pulsate.scale = CloneAnimationCurve(animatableDefaults.pulsate.scale);
                    animatable.pulsate.speed = animatableDefaults.pulsate.speed;
                    animatable.pulsate.startOnWake = animatableDefaults.pulsate.startOnWake;
                    animatable.move.position = CloneAnimationCurve(animatableDefaults.move.position);
                    animatable.move.speed = animatableDefaults.move.speed;
                    animatable.move.from = animatableDefaults.move.from;
                    animatable.move.to = animatableDefaults.move.to;
                    animatable.move.frameOfReference = animatableDefaults.move.frameOfReference;
                    animatable.fill.fill = CloneAnimationCurve(animatableDefaults.fill.fill);
                    animatable.fill.speed = animatableDefaults.fill.speed;
                    animatable.fill.from = animatableDefaults.fill.from;
                    animatable.fill.to = animatableDefaults.fill.to;
                    // Text reveal and number increment have no curves, so only their duration,
                    // speed and format settings are carried over.
                    animatable.textReveal.duration = animatableDefaults.textReveal.duration;
                    animatable.textReveal.speed = animatableDefaults.textReveal.speed;
                    animatable.numberIncrement.duration = animatableDefaults.numberIncrement.duration;
                    animatable.numberIncrement.speed = animatableDefaults.numberIncrement.speed;
                    animatable.numberIncrement.format = animatableDefaults.numberIncrement.format;
                }
            }
            return animatable;
        }
		public static Animatable GetAnimatable(this Component component)
		{
			// Same find-or-add behaviour as the GameObject overload, applied to the object the
			// component is attached to.
			return component.gameObject.GetAnimatable();
		}

		//	Pop
		public static Pop PopIn(this GameObject gameObject, Action onFinish = null)
		{
			// Each effect method returns the effect object from Animatable, so callers can chain
			// Speed, Delay or OnFinish on the result.
			var animatable = gameObject.GetAnimatable();
			return animatable.PopIn(onFinish);
		}
		public static Pop PopOut(this GameObject gameObject, Action onFinish = null)
		{
			var animatable = gameObject.GetAnimatable();
			return animatable.PopOut(onFinish);
		}

		//	Fade
		public static Fade FadeIn(this GameObject gameObject, Action onFinish = null)
		{
			var animatable = gameObject.GetAnimatable();
			return animatable.FadeIn(onFinish);
		}
		public static Fade FadeOut(this GameObject gameObject, Action onFinish = null)
		{
			var animatable = gameObject.GetAnimatable();
			return animatable.FadeOut(onFinish);
		}

		//	Zoom
		public static Zoom ZoomIn(this GameObject gameObject, Action onFinish = null)
		{
			var animatable = gameObject.GetAnimatable();
			return animatable.ZoomIn(onFinish);
		}
		public static Zoom ZoomOut(this GameObject gameObject, Action onFinish = null)
		{
			var animatable = gameObject.GetAnimatable();
			return animatable.ZoomOut(onFinish);
		}

		//	ColorShift
		public static ColorShift ColorIn(this GameObject gameObject, Action onFinish = null)
		{
			var animatable = gameObject.GetAnimatable();
			return animatable.ColorIn(onFinish);
		}
		/// <summary>
		/// Unlike ColorIn and ColorOut, the target color is passed in rather than taken from the
		/// stored to value.
		/// </summary>
		public static ColorShift ColorTo(this GameObject gameObject, Color color, Action onFinish = null)
		{
			var animatable = gameObject.GetAnimatable();
			return animatable.ColorTo(color, onFinish);
		}
		public static ColorShift ColorOut(this GameObject gameObject, Action onFinish = null)
		{
			var animatable = gameObject.GetAnimatable();
			return animatable.ColorOut(onFinish);
		}

		//	Glow
		public static Glow Glow(this GameObject gameObject)
		{
			var animatable = gameObject.GetAnimatable();
			return animatable.Glow();
		}
		public static void StopGlow(this GameObject gameObject)
		{
			var animatable = gameObject.GetAnimatable();
			animatable.StopGlow();
		}

		//	Pulsate
		public static Pulsate Pulsate(this GameObject gameObject)
		{
			var animatable = gameObject.GetAnimatable();
			return animatable.Pulsate();
		}
		public static void StopPulsate(this GameObject gameObject)
		{
			var animatable = gameObject.GetAnimatable();
			animatable.StopPulsate();
		}

		//	Move
		public static Move Move(this GameObject gameObject, Action onFinish = null)
		{
			var animatable = gameObject.GetAnimatable();
			return animatable.Move(onFinish);
		}
		public static Move MoveTo(this GameObject gameObject, Vector3 position, Action onFinish = null)
		{
			var animatable = gameObject.GetAnimatable();
			return animatable.MoveTo(position, onFinish);
		}
		/// <summary>
		/// This overload passes a frame of reference for this one move; the plain MoveTo leaves the
		/// choice to the Animatable's own settings.
		/// </summary>
		public static Move MoveTo(this GameObject gameObject, FrameOfReference frameOfReference, Vector3 position, Action onFinish = null)
		{
			var animatable = gameObject.GetAnimatable();
			return animatable.MoveTo(frameOfReference, position, onFinish);
		}
		public static Move Scroll(this GameObject gameObject, Vector3 positionTo, Action onFinish = null)
		{
			// The object must carry a ScrollRect; the animation runs on its content object, not on
			// the object the method was called on.
			var scrollRect = gameObject.GetComponent<ScrollRect>();
			var animatable = scrollRect.content.gameObject.GetAnimatable();
			// This writes to the content's stored move settings, so the Anchor frame stays set for
			// any later Move or MoveTo on that content object.
			animatable.move.frameOfReference = FrameOfReference.Anchor;
			return animatable.MoveTo(positionTo, onFinish);
		}
		
		//	Fill
		public static Fill Fill(this GameObject gameObject, float from, float to, Action onFinish = null)
		{
			var animatable = gameObject.GetAnimatable();
			return animatable.Fill(from, to, onFinish);
		}

	
        public static void ConcludeAnimations(this GameObject gameObject)
        {
            // Like the other calls, this adds an Animatable first if the object had none, so the
            // defaults copy runs even when there is nothing to finish.
            var animatable = gameObject.GetAnimatable();
            animatable.ConcludeAll();
        }
		public static void StopAnimations(this GameObject gameObject)
		{
			var animatable = gameObject.GetAnimatable();
			animatable.StopAll();
		}

		//	Pop
		public static Pop PopIn(this Component component, Action onFinish = null)
		{
			return component.gameObject.PopIn(onFinish);
		}
		public static Pop PopOut(this Component component, Action onFinish = null)
		{
			return component.gameObject.PopOut(onFinish);
		}

		//	Fade
		public static Fade FadeIn(this Component component, Action onFinish = null)
		{
			return component.gameObject.FadeIn(onFinish);
		}
		public static Fade FadeOut(this Component component, Action onFinish = null)
		{
			return component.gameObject.FadeOut(onFinish);
		}

		//	Zoom
		public static Zoom ZoomIn(this Component component, Action onFinish = null)
		{
			return component.gameObject.ZoomIn(onFinish);
		}
		public static Zoom ZoomOut(this Component component, Action onFinish = null)
		{
			return component.gameObject.ZoomOut(onFinish);
		}

		//	ColorShift
		public static ColorShift ColorIn(this Component component, Action onFinish = null)
		{
			return component.gameObject.ColorIn(onFinish);
		}
		public static ColorShift ColorTo(this Component component, Color color, Action onFinish = null)
		{
			return component.gameObject.ColorTo(color, onFinish);
		}
		public static ColorShift ColorOut(this Component component, Action onFinish = null)
		{
			return component.gameObject.ColorOut(onFinish);
		}

		//	Glow
		public static Glow Glow(this Component component)
		{
			return component.gameObject.Glow();
		}
		public static void StopGlow(this Component component)
		{
			component.gameObject.StopGlow();
		}

		//	Pulsate
		public static Pulsate Pulsate(this Component component)
		{
			return component.gameObject.Pulsate();
		}
		public static void StopPulsate(this Component component)
		{
			component.gameObject.StopPulsate();
		}

		//	Move
		public static Move Move(this Component component, Action onFinish = null)
		{
			return component.gameObject.Move(onFinish);
		}
		public static Move MoveTo(this Component component, Vector3 position, Action onFinish = null)
		{
			return component.gameObject.MoveTo(position, onFinish);
		}
		/// <summary>
		/// Same as the GameObject overload; the frame of reference is passed through unchanged
		/// under a different parameter name.
		/// </summary>
		public static Move MoveTo(this Component component, FrameOfReference positionSystem, Vector3 position, Action onFinish = null)
		{
			return component.gameObject.MoveTo(positionSystem, position, onFinish);
		}
		public static Move Scroll(this Component component, Vector3 position, Action onFinish = null)
		{
			// The component's own gameObject must hold the ScrollRect; the move still applies to
			// its content.
			return component.gameObject.Scroll(position, onFinish);
		}

		//	Fill
		public static Fill Fill(this Component component, float from, float to, Action onFinish = null)
		{
			return component.gameObject.Fill(from, to, onFinish);
		}

		//	All
		public static void ConcludeAnimations(this Component component) 
		{
			component.gameObject.ConcludeAnimations();
		}
		public static void StopAnimations(this Component component)
		{
			component.gameObject.StopAnimations();
		}




		public static TextReveal RevealText(this Text text, string textToReveal, Action onFinish = null)
		{
			// The legacy UI Text and the TextMeshProUGUI overloads take the same route through the
			// object's Animatable and differ only in receiver type.
			var animatable = text.gameObject.GetAnimatable();
			return animatable.RevealText(textToReveal, onFinish);
		}

		public static NumberIncrement IncrementNumber(this Text text, int from, int to, Action onFinish = null)
		{
			var animatable = text.gameObject.GetAnimatable();
			// The from and to values are whole numbers, so the counter shows integer steps between
			// them.
			return animatable.IncrementNumber(from, to, onFinish);
		}



		public static TextReveal RevealText(this TMPro.TextMeshProUGUI text, string textToReveal, Action onFinish = null)
		{
			var animatable = text.gameObject.GetAnimatable();
			return animatable.RevealText(textToReveal, onFinish);
		}

		public static NumberIncrement IncrementNumber(this TMPro.TextMeshProUGUI text, int from, int to, Action onFinish = null)
		{
			var animatable = text.gameObject.GetAnimatable();
			return animatable.IncrementNumber(from, to, onFinish);
		}

        private static AnimationCurve CloneAnimationCurve(AnimationCurve original)
        {
            // Only the keys and the two wrap modes are carried over; the new curve holds its own
            // copy of the key array.
            return new AnimationCurve(original.keys) { postWrapMode = original.postWrapMode, preWrapMode = original.preWrapMode };
        }
    }
}
