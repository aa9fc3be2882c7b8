// Small working replacement of the DOTween plug-in (DG.Tweening), written from the game's calls: tweens
// and sequences that advance each frame (scaled, or unscaled with SetUpdate(true)), loop, reach their end
// values and then run OnComplete. Not DOTween's code.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
	public enum LoopType { Restart, Yoyo }

	public enum LogBehaviour { Default, Verbose, ErrorsOnly }

	public delegate void TweenCallback();

	public abstract class Tween
	{
		internal float duration;
		internal int loops = 1;
		internal LoopType loopType;
		internal bool unscaled;
		internal TweenCallback onComplete;
		internal float elapsed;
		internal bool done;

		/// <summary>Sets the tween to <paramref name="position"/> seconds in; true once it has ended.</summary>
		internal bool Goto(float position)
		{
			if (done)
				return true;
			bool ended = loops >= 0 && position >= duration * Math.Max(loops, 1);
			int loop = duration <= 0 ? 0 : (int)(position / duration);
			float t = ended || duration <= 0 ? 1f : position % duration / duration;
			if (ended)
				loop = Math.Max(loops, 1) - 1;
			Apply(loopType == LoopType.Yoyo && loop % 2 == 1 ? 1f - t : t);
			if (ended)
			{
				done = true;
				onComplete?.Invoke();
			}
			return ended;
		}

		internal abstract void Apply(float t);

		public void Kill() { done = true; DOTween.Running.Remove(this); }
	}

	public sealed class Tweener : Tween
	{
		Action<float> _apply;

		internal static Tweener Make<T>(DOGetter<T> getter, DOSetter<T> setter, T end, float duration, Func<T, T, float, T> lerp)
		{
			var tweener = new Tweener { duration = duration };
			bool started = false;
			T start = default(T);
			tweener._apply = t =>
			{
				if (!started)
				{
					start = getter();
					started = true;
				}
				setter(lerp(start, end, t));
			};
			DOTween.Running.Add(tweener);
			return tweener;
		}

		internal override void Apply(float t) { _apply(t); }
	}

	public sealed class Sequence : Tween
	{
		internal readonly List<(float start, Tween tween)> items = new List<(float, Tween)>();

		/// <summary>A sequence takes tweens only before it starts; one added later plays on its own.</summary>
		internal void Add(float start, Tween tween)
		{
			if (elapsed > 0 || done)
				return;
			DOTween.Running.Remove(tween);
			items.Add((start, tween));
			duration = Math.Max(duration, start + tween.duration * Math.Max(tween.loops, 1));
		}

		internal override void Apply(float t)
		{
			float position = t * duration;
			foreach (var (start, tween) in items)
				if (position >= start)
					tween.Goto(position - start);
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
		public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }

		public static Sequence Append(this Sequence s, Tween t) { s.Add(s.duration, t); return s; }
		public static Sequence Insert(this Sequence s, float atPosition, Tween t) { s.Add(atPosition, t); return s; }
		public static Sequence AppendInterval(this Sequence s, float interval)
		{
			if (s.elapsed <= 0 && !s.done)
				s.duration += interval;
			return s;
		}
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
		{
			return DOTween.To(() => target.alpha, a => target.alpha = a, endValue, duration);
		}

		public static Tweener DOFade(this Graphic target, float endValue, float duration)
		{
			// This differs from DOTween, whose Graphic.DOFade changes only alpha. Here the red,
			// green and blue are taken once at this call, and every step writes them back, which
			// overwrites any colour change made while the fade runs.
			Color c = target.color;
			return DOTween.To(() => target.color, x => target.color = x, new Color(c.r, c.g, c.b, endValue), duration);
		}

		public static Tweener DOColor(this Graphic target, Color endValue, float duration)
		{
			return DOTween.To(() => target.color, x => target.color = x, endValue, duration);
		}
	}

	public static class DOTween
	{
		internal static readonly List<Tween> Running = new List<Tween>();

		/// <summary>
		/// In this stub Init does nothing and ignores its arguments. DOTween's Init sets up its
		/// engine and applies the recycling, safe-mode and log settings.
		/// </summary>
		public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null) { }

		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return Tweener.Make(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);
		}

		public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
		{
			return Tweener.Make(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);
		}

		public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
		{
			return Tweener.Make(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);
		}

		public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
		{
			return Tweener.Make(getter, setter, endValue, duration, Color.Lerp);
		}

		public static Sequence Sequence()
		{
			var sequence = new Sequence();
			Running.Add(sequence);
			return sequence;
		}

		/// <summary>Called by the frame loop: advances every running tween.</summary>
		internal static void Step(float deltaTime, float unscaledDeltaTime)
		{
			foreach (Tween t in Running.ToList())
			{
				if (t.done)
					continue;
				t.elapsed += t.unscaled ? unscaledDeltaTime : deltaTime;
				if (t.Goto(t.elapsed))
					Running.Remove(t);
			}
		}

		internal static void KillAll() { Running.Clear(); }
	}
}
