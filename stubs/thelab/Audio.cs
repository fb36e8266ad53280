// Stand-in for thelab.mvc's AudioView and AudioComponent<T>: a sound device that plays nothing.
// It keeps which sounds play and at what volume, and the order they were requested in.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace thelab.mvc
{
	/// <summary>Base of the component that maps a sound key type to its clips (MTAudio).</summary>
	public class AudioComponent<T> : Element { }

	public class AudioView : View
	{
		/// <summary>Sounds playing now (id.ToString()) and their volume.</summary>
		public Dictionary<string, float> playing = new Dictionary<string, float>();
		/// <summary>Every id played, in order.</summary>
		public List<string> played = new List<string>();
		Dictionary<string, int> m_fades = new Dictionary<string, int>();

		/// <summary>Plays p_id at p_volume (full volume when negative); p_arg2 is not used by a silent device.</summary>
		public void Play<T>(T p_id, float p_volume = -1, float p_arg2 = -1)
		{
			string key = p_id.ToString();
			CancelFade(key);
			playing[key] = p_volume < 0 ? 1f : p_volume;
			played.Add(key);
		}

		/// <summary>Brings a playing p_id to p_volume over p_duration seconds of the simulated clock.</summary>
		public void Fade<T>(T p_id, float p_volume, float p_duration)
		{
			string key = p_id.ToString();
			if (!playing.ContainsKey(key)) return;
			int run = CancelFade(key);
			if (p_duration <= 0) playing[key] = p_volume;
			else StartCoroutine(FadeRoutine(key, run, playing[key], p_volume, p_duration));
		}

		public void Stop<T>(T p_id)
		{
			string key = p_id.ToString();
			CancelFade(key);
			playing.Remove(key);
		}

		int CancelFade(string p_key)
		{
			int run;
			m_fades.TryGetValue(p_key, out run);
			return m_fades[p_key] = run + 1;
		}

		IEnumerator FadeRoutine(string p_key, int p_run, float p_from, float p_to, float p_duration)
		{
			for (float t = 0; ; )
			{
				yield return null;
				if (m_fades[p_key] != p_run || !playing.ContainsKey(p_key)) yield break;
				t += Time.deltaTime;
				playing[p_key] = t >= p_duration ? p_to : p_from + (p_to - p_from) * t / p_duration;
				if (t >= p_duration) yield break;
			}
		}
	}
}
