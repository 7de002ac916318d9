/*
 * Checks the animation effects by running frames of 0.25 s and comparing each animated value with
 * a hand-worked table. Most tests use linear curves from Lin that reach their end key at 1 s, so
 * four frames cover a whole effect and the values are the curve at 0.25, 0.5, 0.75 and 1 s. Effect
 * settings live on the object's shared Animatable, and an object named AnimationDefaults supplies
 * values that Animatables made after it copy.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Blaze.Tests
{
    public class AnimationTests : Scene
    {
        /// <summary>
        /// Builds a fresh object with one T besides its Transform and returns that T; for
        /// RectTransform the returned component is the object's transform itself.
        /// </summary>
        private static T Get<T>(string name = "o") where T : Component
        {
            return new GameObject(name, typeof(T)).GetComponent<T>();
        }

        /// <summary>
        /// Two-key curve from from at time 0 to to at time 1; ClampForever holds the end value
        /// after 1 s, while Loop starts over, which the glow and pulsate tests rely on.
        /// </summary>
        private static AnimationCurve Lin(float from, float to, WrapMode wrap = WrapMode.ClampForever)
        {
            return new AnimationCurve(new Keyframe(0, from), new Keyframe(1, to)) { postWrapMode = wrap };
        }

        // 0.25 s frames, one per value.
        private static void Track<T>(Func<T> actual, params T[] expected)
        {
            // Each value is compared after its own frame, so the first entry is the state at 0.25
            // s, not the starting state.
            foreach (var value in expected)
            {
                Frames(1, 0.25f);
                Assert.Equal(value, actual());
            }
        }

        [Fact]
        public void GetAnimatableIsSharedAndCopiesDefaults()
        {
            // Image and Text share one object, so both must return the same Animatable as the
            // GameObject.
            var img = new GameObject("o", typeof(Image), typeof(Text)).GetComponent<Image>();
            var a = img.GetAnimatable();
            Assert.Same(a, img.gameObject.GetAnimatable());
            Assert.Same(a, img.GetComponent<Text>().GetAnimatable());
            // The defaults come after img's Animatable exists; b, made later, copies them as a
            // separate curve with equal keys and has forever set because that curve loops, while
            // img keeps a fade length of 0.3.
            var d = Get<Animatable>("AnimationDefaults");
            d.fade.alpha = Lin(0, 1, WrapMode.Loop);
            var b = Get<Image>().GetAnimatable();
            Assert.NotSame(d.fade.alpha, b.fade.alpha);
            Assert.Equal(d.fade.alpha.keys, b.fade.alpha.keys);
            Assert.True(b.fade.forever);
            Assert.Equal(0.3f, img.GetAnimatable().fade.length);
        }

        [Fact]
        public void PopInOutWithAmplitude()
        {
            var img = Get<Image>();
            var p = img.GetAnimatable().pop;
            p.alpha = Lin(0, 1);
            p.scale = Lin(1, 2);
            // Amplitude scales the curve's distance from 1: at 0.25 s the curve gives 1.25 and 1 +
            // 0.25 × 3 = 1.75; at 1 s it gives 2, so 1 + 1 × 3 = 4.
            img.PopIn().Amplitude(3);
            Track(() => img.transform.localScale.x, 1.75f, 2.5f, 3.25f, 4);
            // PopOut plays the alpha curve backwards, from 1 down to 0.
            img.PopOut();
            Track(() => img.color.a, 0.75f, 0.5f, 0.25f, 0);
        }

        [Fact]
        public void FadeInOut()
        {
            var img = Get<Image>();
            img.GetAnimatable().fade.alpha = Lin(0, 1);
            img.FadeIn();
            Track(() => img.color.a, 0.25f, 0.5f, 0.75f, 1);
            img.FadeOut();
            Track(() => img.color.a, 0.75f, 0.5f, 0.25f, 0);
        }

        [Fact]
        public void ZoomInOut()
        {
            var img = Get<Image>();
            img.GetAnimatable().zoom.scale = Lin(0, 2);
            img.ZoomIn();
            Track(() => img.transform.localScale.x, 0.5f, 1, 1.5f, 2);
            // ZoomOut plays the scale curve in reverse, and z is checked to show more than x
            // changes.
            img.ZoomOut();
            Track(() => img.transform.localScale.z, 1.5f, 1, 0.5f, 0);
        }

        [Fact]
        public void ColorInToAndOut()
        {
            var img = Get<Image>();
            var c = img.GetAnimatable().colorShift;
            c.color = Lin(0, 1);
            c.from = new Color(1, 0, 0);
            c.to = new Color(0, 0, 1);
            // Colour follows from + (to − from) × curve: red drops to 1 − 0.25 = 0.75 on the first
            // frame while blue rises, ending exactly at to.
            img.ColorIn();
            Track(() => img.color.r, 0.75f, 0.5f, 0.25f, 0);
            Assert.Equal(c.to, img.color);
            // ColorTo starts from the current blue, so blue falls to 0 while green reaches 1.
            img.ColorTo(new Color(0, 1, 0));
            Track(() => img.color.b, 0.75f, 0.5f, 0.25f, 0);
            Assert.Equal(1, img.color.g);
            // ColorOut heads back to from, so red climbs again and the final colour equals from.
            img.ColorOut();
            Track(() => img.color.r, 0.25f, 0.5f, 0.75f, 1);
            Assert.Equal(c.from, img.color);
        }

        [Fact]
        public void GlowLoopsStopsAndStartsOnWake()
        {
            var d = Get<Animatable>("AnimationDefaults");
            d.glow.alpha = Lin(1, 0, WrapMode.Loop);
            var img = Get<Image>();
            // Alpha 0.8 is the value StopGlow has to restore.
            img.color = new Color(1, 1, 1, 0.8f);
            img.Glow();
            // With Loop the curve starts over at 1 s: 0.25 s gives 0.75 down to 0.25 at 0.75 s,
            // then 1 s wraps to time 0 and gives 1, then 0.75 again; the curve replaces alpha
            // rather than scaling 0.8.
            Track(() => img.color.a, 0.75f, 0.5f, 0.25f, 1, 0.75f);
            img.StopGlow();
            Track(() => img.color.a, 0.8f);
            // With startOnWake on the defaults, a new Image glows without any call; GetAnimatable
            // only creates its Animatable, and one frame later alpha is 0.75.
            d.glow.startOnWake = true;
            var woke = Get<Image>().GetAnimatable().GetComponent<Image>();
            Track(() => woke.color.a, 0.75f);
        }

        [Fact]
        public void PulsateLoopsStopsAndStartsOnWake()
        {
            var d = Get<Animatable>("AnimationDefaults");
            d.pulsate.scale = Lin(1, 2, WrapMode.Loop);
            var t = Get<Image>().transform;
            t.localScale = new Vector3(3, 3, 3);
            t.Pulsate();
            // The curve values replace the scale of 3 set above; at 1 s the loop wraps back to 1.
            Track(() => t.localScale.x, 1.25f, 1.5f, 1.75f, 1, 1.25f);
            // StopPulsate puts the scale of 3 back, checked here on y.
            t.StopPulsate();
            Track(() => t.localScale.y, 3);
            d.pulsate.startOnWake = true;
            var woke = Get<Image>().GetAnimatable().transform;
            Track(() => woke.localScale.z, 1.25f);
        }

        [Fact]
        public void MoveAndScroll()
        {
            var t = Get<Image>().transform;
            var a = t.GetAnimatable();
            a.move.position = Lin(0, 1);
            // move.position is the fraction of the way from the current position to to: 0.25 of 4
            // gives x = 1.
            a.move.to = new Vector3(4, 0, 0);
            t.Move();
            Track(() => t.localPosition.x, 1, 2, 3, 4);
            // MoveTo replaces the target, so x goes from 4 back to 0 as y heads for 8.
            t.MoveTo(new Vector3(0, 8, 0));
            Track(() => t.localPosition.x, 3, 2, 1, 0);
            // In the world frame z reaches 8 in steps of 2; position equals localPosition because
            // objects have no parent.
            t.MoveTo(FrameOfReference.World, new Vector3(0, 0, 8));
            Track(() => t.position.z, 2, 4, 6, 8);
            var scroll = Get<ScrollRect>();
            scroll.content = Get<RectTransform>("c");
            scroll.content.GetAnimatable().move.position = Lin(0, 1);
            scroll.content.anchoredPosition = new Vector2(0, 8);
            // Scroll animates the content's anchoredPosition through the content's own move curve:
            // 8 + (4 − 8) × 0.25 = 7.
            scroll.Scroll(new Vector3(0, 4, 0));
            Track(() => scroll.content.anchoredPosition.y, 7, 6, 5, 4);
        }

        [Fact]
        public void FillAnImage()
        {
            var img = Get<Image>();
            img.GetAnimatable().fill.fill = Lin(0, 1);
            // The fill starts at 0.5, not at the current fillAmount of 1: 0.5 + (1.5 − 0.5) × 0.25
            // = 0.75 on the first frame.
            img.Fill(0.5f, 1.5f);
            Track(() => img.fillAmount, 0.75f, 1, 1.25f, 1.5f);
        }

        [Fact]
        public void RevealTextWordByWord()
        {
            var text = Get<Text>();
            var tmp = Get<TextMeshProUGUI>();
            // The shown word count is the word total times the elapsed fraction, rounded down: for
            // three words, 0.75 gives none and 1.5 gives one; for two words, 0.5 and 1.5 give 0
            // and 1, hence ab twice.
            text.RevealText("ab cd ef").Duration(1);
            Track(() => text.text, "", "ab", "ab cd", "ab cd ef");
            tmp.RevealText("ab cd").Duration(1);
            Track(() => tmp.text, "", "ab", "ab", "ab cd");
        }

        [Fact]
        public void IncrementNumber()
        {
            var text = Get<Text>();
            var tmp = Get<TextMeshProUGUI>();
            text.IncrementNumber(0, 100).Duration(1);
            Track(() => text.text, "25", "50", "75", "100");
            // Counting down from 10, the values 7.5 and 2.5 are expected as 7 and 2, so the
            // fraction is dropped.
            tmp.IncrementNumber(10, 0).Duration(1);
            Track(() => tmp.text, "7", "5", "2", "0");
        }

        [Fact]
        public void ConcludeAndStopAnimations()
        {
            var img = Get<Image>();
            var a = img.GetAnimatable();
            a.fade.alpha = a.zoom.scale = Lin(0, 1);
            int finished = 0;
            img.FadeIn(() => finished++);
            img.ZoomIn(() => finished++);
            Frames(1, 0.25f);
            // ConcludeAnimations jumps both running effects to their end values and runs both
            // finish actions at once.
            img.ConcludeAnimations();
            Assert.Equal(1, img.color.a);
            Assert.Equal(1, img.transform.localScale.x);
            Assert.Equal(2, finished);
            img.FadeOut(() => finished++);
            Frames(1, 0.25f);
            // StopAnimations freezes alpha where the fade-out was after one frame, and no finish
            // action runs.
            img.StopAnimations();
            Track(() => img.color.a, 0.75f, 0.75f, 0.75f, 0.75f);
            Assert.Equal(2, finished);
        }

        [Fact]
        public void EffectControl()
        {
            var img = Get<Image>();
            var a = img.GetAnimatable();
            a.fade.alpha = a.zoom.scale = Lin(0, 1);
            string log = "";
            // Speed(2) and Delay(0.5) leave two frames with no log; the third logs one update, and
            // the fourth logs an update, the finish action a, OnFinish's b, then the waiting
            // routine's w.
            var fade = img.FadeIn(() => log += "a").OnFinish(() => log += "b").OnUpdate(() => log += "u").Speed(2).Delay(0.5f);
            IEnumerator Routine()
            {
                yield return fade.Wait();
                log += "w";
            }
            // The routine runs on the Animatable, a MonoBehaviour, so it reaches its first yield
            // at once and goes on only when the fade is done.
            a.StartCoroutine(Routine());
            Track(() => log, "", "", "u", "uuabw");
            var zoom = img.ZoomIn(() => log += "x").Duration(2);
            // SetFinish replaces the action given to ZoomIn, so x never reaches the log.
            zoom.SetFinish(() => log += "z");
            // Duration(2) stretches the curve over 2 s: 0.25 / 2 = 0.125.
            Track(() => img.transform.localScale.x, 0.125f, 0.25f);
            Action moved = null;
            // The finish action moves into moved, so the zoom ends after six more frames with
            // nothing logged.
            zoom.TransferHandlerTo(ref moved);
            Frames(6, 0.25f);
            Assert.Equal(1, img.transform.localScale.x);
            Assert.Equal("uuabw", log);
            // A stopped effect runs no finish action, so y never appears; after a second transfer
            // from the finished zoom, moved still appends z once.
            img.ZoomOut(() => log += "y").Stop();
            zoom.TransferHandlerTo(ref moved);
            moved();
            Assert.Equal("uuabwz", log);
        }

        [Fact]
        public void RotateAfxTurnsConcludesResets()
        {
            // RotateAfx is used on its own, without GetAnimatable, with zAngle giving degrees
            // around z.
            var r = new GameObject("r").AddComponent<RotateAfx>();
            Func<float> z = () => r.transform.rotation.eulerAngles.z;
            r.zAngle = Lin(10, 50);
            r.Rotate();
            // Starting from 10 at time 0, each 0.25 s adds 10 degrees.
            Track(z, 20, 30, 40, 50);
            // Conclude returns false once the rotation has finished, and true while one is
            // running, when it jumps to 50 and stays there.
            Assert.False(r.Conclude());
            r.Rotate();
            Track(z, 20);
            Assert.True(r.Conclude());
            Track(z, 50, 50);
            // Reset puts the angle back at the curve's first key, 10.
            r.Reset();
            Assert.Equal(10, z());
        }
    }
}
