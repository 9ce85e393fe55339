// Stand-in for UnityEngine's AudioSource, AudioClip and AudioListener: no sound; a source plays for its clip's length (over pitch) in game time, or until stopped if it loops.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class AudioClip : Object {
		AudioClip() { }
		public float length { get; private set; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, length = (float)lengthSamples / frequency };
	}

	public sealed class AudioListener : Behaviour {
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
		internal static void Reset() { volume = 1f; pause = false; }
	}

	public class AudioSource : Behaviour {
		static readonly List<AudioSource> waking = new List<AudioSource>(); // playOnAwake not yet decided
		float vol = 1f, pit = 1f;
		[NonSerialized] bool playing, waiting;
		[NonSerialized] double since, shotsUntil; // game time when play (re)started, and when the last one-shot ends
		[NonSerialized] float offset; // clip seconds played before since

		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float spatialBlend { get; set; }
		public float volume { get => vol; set => vol = Mathf.Clamp01(value); }
		public float pitch { get => pit; set { offset = Played; since = Time.timeD; pit = value; } }
		// Stand-in only: the clip of the last PlayOneShot.
		public AudioClip lastOneShot { get; private set; }

		float Played => offset + (float)(Time.timeD - since) * pit;
		public bool isPlaying {
			get { Wake(); return playing && clip != null && (loop || Played < clip.length) || Time.timeD < shotsUntil; }
		}

		public void Play() { waiting = false; playing = true; offset = 0; since = Time.timeD; }
		public void Stop() { waiting = false; playing = false; shotsUntil = 0; }
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f) {
			if (clip == null) { Debug.LogWarning("PlayOneShot was called with a null AudioClip."); return; }
			lastOneShot = clip;
			shotsUntil = Math.Max(shotsUntil, Time.timeD + clip.length / pit);
		}

		// A temporary object at the position plays the clip and is destroyed when it ends.
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f) {
			float length = clip.length;
			var g = new GameObject("One shot audio");
			g.transform.position = position;
			var s = g.AddComponent<AudioSource>();
			s.clip = clip; s.spatialBlend = 1f; s.volume = volume;
			s.Play();
			Destroy(g, length);
		}

		// playOnAwake: the source plays its clip when it first wakes on an active object; a scene or clone being built wakes after its fields are set.
		internal override void Attached() { waiting = true; waking.Add(this); Wake(); }
		void Wake() {
			if (!waiting || Engine.Deferring || !on || !Engine.Live(go)) return;
			waiting = false;
			if (playOnAwake && clip != null) Play();
		}
		internal static void WakeAll() => waking.RemoveAll(s => { s.Wake(); return !s.waiting || s.destroyed; });
		internal static void Reset() => waking.Clear();
	}
}
