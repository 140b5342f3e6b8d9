// Stand-in for DOTween's shortcut and settings extensions (DG.Tweening): the tweens the scripts start and how they chain them.
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening.Core;

namespace DG.Tweening
{
	internal static class Lerp
	{
		// Progress 1 gives the end value exactly.
		internal static float F(float a, float b, float p) { return p == 1f ? b : a + (b - a) * p; }
		internal static Vector3 V3(Vector3 a, Vector3 b, float p) { return new Vector3(F(a.x, b.x, p), F(a.y, b.y, p), F(a.z, b.z, p)); }
		internal static Vector2 V2(Vector2 a, Vector2 b, float p) { return new Vector2(F(a.x, b.x, p), F(a.y, b.y, p)); }

		internal static Tweener Fade(Object target, System.Func<Color> get, System.Action<Color> set, float endValue, float duration)
		{
			return new Tweener(target, duration, () =>
			{
				float s = get().a;
				return p => { Color c = get(); set(new Color(c.r, c.g, c.b, Lerp.F(s, endValue, p))); };
			});
		}
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return new Tweener(target, duration, () => { Vector3 s = target.localScale; return p => target.localScale = Lerp.V3(s, endValue, p); });
		}

		/// <summary>
		/// snapping is ignored here and in the other move, anchor and size shortcuts below, while
		/// in DOTween true rounds every tweened value to whole numbers.
		/// </summary>
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return new Tweener(target, duration, () => { Vector3 s = target.position; return p => target.position = Lerp.V3(s, endValue, p); });
		}

		public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return new Tweener(target, duration, () =>
			{
				float s = target.position.x;
				return p => { Vector3 v = target.position; target.position = new Vector3(Lerp.F(s, endValue, p), v.y, v.z); };
			});
		}

		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return new Tweener(target, duration, () =>
			{
				float s = target.localPosition.x;
				return p => { Vector3 v = target.localPosition; target.localPosition = new Vector3(Lerp.F(s, endValue, p), v.y, v.z); };
			});
		}

		public static Tweener DOFade(this AudioSource target, float endValue, float duration)
		{
			return new Tweener(target, duration, () => { float s = target.volume; return p => target.volume = Lerp.F(s, endValue, p); });
		}
	}

	public static class DOTweenModuleUI
	{
		public static Tweener DOFade(this Image target, float endValue, float duration)
		{
			return Lerp.Fade(target, () => target.color, c => target.color = c, endValue, duration);
		}

		public static Tweener DOFade(this Text target, float endValue, float duration)
		{
			return Lerp.Fade(target, () => target.color, c => target.color = c, endValue, duration);
		}

		public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
		{
			return new Tweener(target, duration, () =>
			{
				float s = target.anchoredPosition.x;
				return p => target.anchoredPosition = new Vector2(Lerp.F(s, endValue, p), target.anchoredPosition.y);
			});
		}

		public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
		{
			return new Tweener(target, duration, () => { Vector2 s = target.sizeDelta; return p => target.sizeDelta = Lerp.V2(s, endValue, p); });
		}
	}

	public static class DOTweenModuleSprite
	{
		public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
		{
			return Lerp.Fade(target, () => target.color, c => target.color = c, endValue, duration);
		}
	}

	public static class TweenSettingsExtensions
	{
		public static Sequence Append(this Sequence s, Tween t)
		{
			DOTweenComponent.Remove(t);
			s.parts.Add(t);
			return s;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
		public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
	}

	public static class TweenExtensions
	{
		// Stops the tween; complete makes it jump to its end and run OnComplete.
		public static void Kill(this Tween t, bool complete = false)
		{
			if (t.done) return;
			if (complete && !t.Dropped()) { t.JumpToEnd(); t.Finish(); }
			t.done = true;
			DOTweenComponent.Remove(t);
		}
	}
}
