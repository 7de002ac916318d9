/*
 * Plays a fixed set of effects on one object. Each Play call stores a lambda in appliers, keyed by
 * the effect object, that turns a time on the effect's timeline into changes to scale, alpha,
 * colour, position, fill or text. Update moves each active effect forward by deltaTime times its
 * speed once its delay has counted down, then calls its applier and update handler. An effect that
 * is not forever and has reached its length goes to Finish, which applies the final value and then
 * runs the finish handler. In and Out share one curve, and Out reads it backward through Directed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Blaze
{
    /// <summary>
    /// Runs an object's effects: each frame an active effect waits out its delay, then advances by
    /// Time.deltaTime times its speed and applies its curves to the object's own components.
    /// </summary>
    public class Animatable : MonoBehaviour
    {
        /// <summary>
        /// Curve arguments pair up as time, value: pop's alpha reaches 1 at 0.15, while its scale
        /// overshoots to 1.2 at 0.2 and settles at 1 at 0.3.
        /// </summary>
        public Pop pop = new Pop { alpha = Curve(0, 0, 0.15f, 1), scale = Curve(0, 0, 0.2f, 1.2f, 0.3f, 1) };
        public Fade fade = new Fade { alpha = Curve(0, 0, 0.3f, 1) };
        public Zoom zoom = new Zoom { scale = Curve(0, 0, 0.3f, 1) };
        public ColorShift colorShift = new ColorShift { color = Curve(0, 0, 0.3f, 1), from = new Color(1, 1, 1), to = new Color(1, 1, 1) };
        /// <summary>
        /// These curves wrap after their last key at 1. Glow's alpha at time 1.25 reads as at 0.25,
        /// which is halfway from 1 to 0.5 and gives 0.75.
        /// </summary>
        public Glow glow = new Glow { alpha = Looping(Curve(0, 1, 0.5f, 0.5f, 1, 1)) };
        public Pulsate pulsate = new Pulsate { scale = Looping(Curve(0, 1, 0.5f, 1.1f, 1, 1)) };
        public Move move = new Move { position = Curve(0, 0, 0.3f, 1) };
        public Fill fill = new Fill { fill = Curve(0, 0, 0.3f, 1), to = 1 };
        public TextReveal textReveal = new TextReveal { duration = 1 };
        public NumberIncrement numberIncrement = new NumberIncrement { duration = 1, format = "D" };

        /// <summary>
        /// What each effect applies at a time on its timeline.
        /// </summary>
        private readonly Dictionary<EffectBase, Action<float>> appliers = new Dictionary<EffectBase, Action<float>>();
        /// <summary>
        /// Written back by StopGlow and StopPulsate. They are captured only while the effect is
        /// inactive, so calling Glow again mid-glow keeps the original value rather than a dimmed
        /// one.
        /// </summary>
        private float glowStartAlpha;
        private Vector3 pulsateStartScale;

        public Pop PopIn(Action onFinish = null)
        {
            return PlayPop(AnimDirection.In, onFinish);
        }

        public Pop PopOut(Action onFinish = null)
        {
            return PlayPop(AnimDirection.Out, onFinish);
        }

        public Fade FadeIn(Action onFinish = null)
        {
            return PlayFade(AnimDirection.In, onFinish);
        }

        public Fade FadeOut(Action onFinish = null)
        {
            return PlayFade(AnimDirection.Out, onFinish);
        }

        public Zoom ZoomIn(Action onFinish = null)
        {
            return PlayZoom(AnimDirection.In, onFinish);
        }

        public Zoom ZoomOut(Action onFinish = null)
        {
            return PlayZoom(AnimDirection.Out, onFinish);
        }

        public ColorShift ColorIn(Action onFinish = null)
        {
            return PlayColorShift(colorShift.from, colorShift.to, AnimDirection.In, onFinish);
        }

        public ColorShift ColorTo(Color color, Action onFinish = null)
        {
            // Starts from the Graphic's current colour, so a second call mid-shift continues from
            // wherever the colour now is. It expects a Graphic on the object.
            return PlayColorShift(GetComponent<Graphic>().color, color, AnimDirection.In, onFinish);
        }

        /// <summary>
        /// Uses the same from and to as ColorIn but reads the curve backward, so the colour ends at
        /// from.
        /// </summary>
        public ColorShift ColorOut(Action onFinish = null)
        {
            return PlayColorShift(colorShift.from, colorShift.to, AnimDirection.Out, onFinish);
        }

        public Glow Glow()
        {
            var graphic = GetComponent<Graphic>();
            if (!glow.active && graphic != null)
                glowStartAlpha = graphic.color.a;
            // Without a Graphic, SetAlpha does nothing each frame and glowStartAlpha is left as it
            // was.
            return Play(glow, t => SetAlpha(glow.alpha.Evaluate(t)), null);
        }

        public void StopGlow()
        {
            if (!glow.active)
                return;
            // The alpha is restored after stopping, so the glow's last applied value does not
            // stay.
            glow.Stop();
            SetAlpha(glowStartAlpha);
        }

        public Pulsate Pulsate()
        {
            if (!pulsate.active)
                pulsateStartScale = transform.localScale;
            return Play(pulsate, t => SetScale(pulsate.scale.Evaluate(t)), null);
        }

        public void StopPulsate()
        {
            if (!pulsate.active)
                return;
            pulsate.Stop();
            transform.localScale = pulsateStartScale;
        }

        public Move Move(Action onFinish = null)
        {
            return PlayMove(move.from, move.to, onFinish);
        }

        public Move MoveTo(Vector3 position, Action onFinish = null)
        {
            // The start is read in the current frame of reference, so from and to are in the same
            // space.
            return PlayMove(GetPosition(), position, onFinish);
        }

        public Move MoveTo(FrameOfReference frameOfReference, Vector3 position, Action onFinish = null)
        {
            // This changes the shared move effect, so the frame also applies to later Move and
            // MoveTo calls.
            move.frameOfReference = frameOfReference;
            return MoveTo(position, onFinish);
        }

        public Fill Fill(float from, float to, Action onFinish = null)
        {
            fill.from = from;
            fill.to = to;
            var image = GetComponent<Image>();
            // from and to are captured by the lambda, and fill.from and fill.to only record them.
            // It expects an Image, and fillAmount is set unclamped, so a curve above 1 overshoots.
            return Play(fill, t => image.fillAmount = Mathf.LerpUnclamped(from, to, fill.fill.Evaluate(t)), onFinish);
        }

        /// <summary>
        /// Shows whole words, more as the effect goes, and the whole text at its end.
        /// </summary>
        public TextReveal RevealText(string textToReveal, Action onFinish = null)
        {
            textReveal.textToReveal = textToReveal;
            var wordEnds = new List<int>();
            // An end is taken at each space that follows a non-space, plus the text's length. "hi
            // there" gives ends 2 and 9, so the prefixes are "hi" and the whole text. An empty
            // text gives no ends.
            for (int i = 1; i <= textToReveal.Length; i++)
            {
                if (i == textToReveal.Length || (textToReveal[i] == ' ' && textToReveal[i - 1] != ' '))
                    wordEnds.Add(i);
            }
            textReveal.wordEnds = wordEnds.ToArray();
            return Play(textReveal, t =>
            {
                // With 2 ends and a length of 1, t=0.4 gives (int)0.8, which is 0 words and an
                // empty string. t=0.5 gives 1 word, and any t at or past length gives every word.
                int words = t >= textReveal.length ? wordEnds.Count : (int)(wordEnds.Count * t / textReveal.length);
                // SetText uses a legacy Text if present and otherwise expects a TextMeshProUGUI.
                SetText(textToReveal.Substring(0, words == 0 ? 0 : textReveal.wordEnds[words - 1]));
            }, onFinish);
        }

        /// <summary>
        /// Counts whole numbers from → to, written with numberIncrement.format.
        /// </summary>
        public NumberIncrement IncrementNumber(int from, int to, Action onFinish = null)
        {
            numberIncrement.from = from;
            numberIncrement.to = to;
            return Play(numberIncrement, t =>
            {
                float progress = t >= numberIncrement.length ? 1 : t / numberIncrement.length;
                // From 0 to 10 with a length of 1, t=0.35 shows (int)3.5, which is 3. The cast
                // truncates toward zero, so counting down from 10 shows 6 at the same time.
                SetText(((int)(from + (to - from) * progress)).ToString(numberIncrement.format));
            }, onFinish);
        }

        /// <summary>
        /// Brings every running effect to its end: its final value, then its finish handlers.
        /// </summary>
        public void ConcludeAll()
        {
            // Iterates a copy because a finish handler may play an effect not yet in appliers.
            // That adds a key and would invalidate an enumerator over the live collection.
            foreach (var effect in new List<EffectBase>(appliers.Keys))
            {
                if (effect.active)
                    Finish(effect);
            }
        }

        /// <summary>
        /// Stops every effect where it stands; no finish handler runs.
        /// </summary>
        public void StopAll()
        {
            foreach (var effect in appliers.Keys)
                effect.Stop();
        }

        private void Start()
        {
            if (glow.startOnWake)
                Glow();
            if (pulsate.startOnWake)
                Pulsate();
        }

        private void Update()
        {
            // Iterates a copy for the same reason as ConcludeAll: finish and update handlers may
            // play effects, which adds keys to appliers.
            foreach (var effect in new List<EffectBase>(appliers.Keys))
            {
                if (!effect.active)
                    continue;
                // Play resets delay to 0, so a delay must be set on the returned effect. The frame
                // that takes delay to zero or below does not advance elapsed, and the overshoot
                // below zero is dropped.
                if (effect.delay > 0)
                {
                    effect.delay -= Time.deltaTime;
                    continue;
                }
                effect.elapsed += Time.deltaTime * effect.speed;
                // On reaching length, the applier is skipped for that frame and Finish applies
                // exactly length. The last value is therefore the curve's end, not a point beyond
                // it.
                if (!effect.forever && effect.elapsed >= effect.length)
                {
                    Finish(effect);
                    continue;
                }
                appliers[effect](effect.elapsed);
                if (effect.UpdateHandler != null)
                    effect.UpdateHandler();
            }
        }

        private void Finish(EffectBase effect)
        {
            effect.elapsed = effect.length;
            appliers[effect](effect.length);
            if (effect.UpdateHandler != null)
                effect.UpdateHandler();
            // active is cleared and the handler is moved to a local before it is called. A handler
            // that plays this effect again therefore leaves it active with the handler Play gave
            // it.
            effect.active = false;
            Action finishHandler = null;
            effect.TransferHandlerTo(ref finishHandler);
            if (finishHandler != null)
                finishHandler();
        }

        /// <summary>
        /// Starts, or restarts, the effect with onFinish as its only finish handler.
        /// </summary>
        private T Play<T>(T effect, Action<float> apply, Action onFinish) where T : EffectBase
        {
            effect.SetFinish(onFinish);
            // Restarting resets elapsed and delay and replaces the applier, because the dictionary
            // holds one applier per effect object.
            effect.elapsed = 0;
            effect.delay = 0;
            effect.active = true;
            appliers[effect] = apply;
            return effect;
        }

        private Pop PlayPop(AnimDirection direction, Action onFinish)
        {
            pop.direction = direction;
            return Play(pop, t =>
            {
                t = Directed(pop.direction, t, pop.length);
                // Scale is the curve's distance from 1 times the amplitude. With amplitude 0.5,
                // the 1.2 overshoot becomes 1.1.
                SetScale(1 + (pop.scale.Evaluate(t) - 1) * pop.amplitude);
                SetAlpha(pop.alpha.Evaluate(t));
            }, onFinish);
        }

        private Fade PlayFade(AnimDirection direction, Action onFinish)
        {
            fade.direction = direction;
            return Play(fade, t => SetAlpha(fade.alpha.Evaluate(Directed(fade.direction, t, fade.length))), onFinish);
        }

        private Zoom PlayZoom(AnimDirection direction, Action onFinish)
        {
            zoom.direction = direction;
            return Play(zoom, t => SetScale(zoom.scale.Evaluate(Directed(zoom.direction, t, zoom.length))), onFinish);
        }

        private ColorShift PlayColorShift(Color from, Color to, AnimDirection direction, Action onFinish)
        {
            colorShift.direction = direction;
            var graphic = GetComponent<Graphic>();
            // from, to and the Graphic are fixed when the shift starts. A later ColorTo starts a
            // new shift from the colour at that moment.
            return Play(colorShift, t => graphic.color = Color.LerpUnclamped(from, to, colorShift.color.Evaluate(Directed(colorShift.direction, t, colorShift.length))), onFinish);
        }

        private Move PlayMove(Vector3 from, Vector3 to, Action onFinish)
        {
            // Move() passes move.from and move.to as they are at the call, and later edits to
            // those fields do not affect the running move.
            return Play(move, t => SetPosition(Vector3.LerpUnclamped(from, to, move.position.Evaluate(t))), onFinish);
        }

        private static float Directed(AnimDirection direction, float time, float length)
        {
            // Out maps t to length - t. With a length of 0.3, t=0.1 reads the curve at 0.2, and
            // Finish's t=length reads it at 0, so FadeOut ends at alpha 0.
            return direction == AnimDirection.In ? time : length - time;
        }

        private Vector3 GetPosition()
        {
            switch (move.frameOfReference)
            {
                case FrameOfReference.Local:
                    return transform.localPosition;
                case FrameOfReference.World:
                    return transform.position;
                default:
                    // Anchor, and any other value, casts the transform to RectTransform, so the
                    // object must have one.
                    return ((RectTransform)transform).anchoredPosition;
            }
        }

        private void SetPosition(Vector3 position)
        {
            switch (move.frameOfReference)
            {
                case FrameOfReference.Local:
                    transform.localPosition = position;
                    break;
                case FrameOfReference.World:
                    transform.position = position;
                    break;
                default:
                    ((RectTransform)transform).anchoredPosition = position;
                    break;
            }
        }

        private void SetScale(float scale)
        {
            // Sets all three axes to one value, so any differing x, y or z scale is lost.
            transform.localScale = new Vector3(scale, scale, scale);
        }

        /// <summary>
        /// The alpha of the colour of the object's Graphic (an Image, a Text, a TextMeshProUGUI).
        /// </summary>
        private void SetAlpha(float alpha)
        {
            var graphic = GetComponent<Graphic>();
            // An object without a Graphic is left unchanged.
            if (graphic == null)
                return;
            var color = graphic.color;
            color.a = alpha;
            graphic.color = color;
        }

        private void SetText(string text)
        {
            var legacyText = GetComponent<Text>();
            if (legacyText != null)
                legacyText.text = text;
            else
                GetComponent<TMPro.TextMeshProUGUI>().text = text;
        }

        private static AnimationCurve Curve(params float[] timesAndValues)
        {
            // The integer halving drops an odd trailing number.
            var keys = new Keyframe[timesAndValues.Length / 2];
            for (int i = 0; i < keys.Length; i++)
                keys[i] = new Keyframe(timesAndValues[2 * i], timesAndValues[2 * i + 1]);
            return new AnimationCurve(keys);
        }

        private static AnimationCurve Looping(AnimationCurve curve)
        {
            // This changes and returns the same curve. Only times after the last key wrap, and
            // times before the first key follow preWrapMode.
            curve.postWrapMode = WrapMode.Loop;
            return curve;
        }
    }
}
