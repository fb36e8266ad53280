// Stand-in for DOTween's DG.Tweening shortcuts: a tween moves a value from where it is to its end
// value over its duration on the engine stand-in's simulated clock (one step per frame, scaled
// Time.deltaTime, DOTween's default OutQuad ease). DOKill stops the tweens of a target.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public class Tweener
	{
		static readonly List<Tweener> s_active = new List<Tweener>();

		readonly Component m_target;
		readonly Func<float> m_get;
		readonly Action<float> m_set;
		readonly float m_end;
		readonly float m_duration;
		bool m_killed;

		internal Tweener(Component p_target, Func<float> p_get, Action<float> p_set, float p_end, float p_duration)
		{
			m_target = p_target;
			m_get = p_get;
			m_set = p_set;
			m_end = p_end;
			m_duration = p_duration;
			s_active.Add(this);
			Host.StartRoutine(Run());
		}

		IEnumerator Run()
		{
			// Like DOTween, the start value is taken when the tween first updates, on the next frame.
			yield return null;
			float start = 0, elapsed = 0;
			bool started = false;
			while (!m_killed)
			{
				if (m_target == null) { Kill(); yield break; }
				if (!started) { start = m_get(); started = true; }
				elapsed += Time.deltaTime;
				float k = m_duration <= 0 ? 1 : Mathf.Clamp01(elapsed / m_duration);
				m_set(start + (m_end - start) * (1 - (1 - k) * (1 - k)));
				if (k >= 1) { Complete(); yield break; }
				yield return null;
			}
		}

		void Complete()
		{
			m_killed = true;
			s_active.Remove(this);
		}

		void Kill()
		{
			if (m_killed) return;
			Complete();
		}

		internal static void KillAll(Component p_target)
		{
			foreach (var t in s_active.FindAll(t => ReferenceEquals(t.m_target, p_target))) t.Kill();
		}
	}

	public static class ShortcutExtensions
	{
		/// <summary>Stops every running tween of the target.</summary>
		public static void DOKill(this Component target)
		{
			Tweener.KillAll(target);
		}
	}

	public static class ShortcutExtensions46
	{
		public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
		{
			return new Tweener(target, () => target.anchoredPosition.x,
				x => target.anchoredPosition = new Vector2(snapping ? Mathf.Round(x) : x, target.anchoredPosition.y),
				endValue, duration);
		}

		public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
		{
			return new Tweener(target, () => target.anchoredPosition.y,
				y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, snapping ? Mathf.Round(y) : y),
				endValue, duration);
		}

		public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
		{
			return new Tweener(target, () => target.alpha, a => target.alpha = a, endValue, duration);
		}
	}
}
