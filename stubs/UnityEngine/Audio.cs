// Stand-in for Unity's audio, animation and particle components: they keep their values and play
// nothing (a "playing" clip or animation is never playing).
using System.Collections;

namespace UnityEngine
{
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }

		public bool isPlaying { get { return false; } }

		public void Play() { }

		public void Stop() { }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
	}

	public class Animation : Behaviour, IEnumerable
	{
		public bool isPlaying { get { return false; } }

		public IEnumerator GetEnumerator() { return new object[0].GetEnumerator(); }
	}

	public class ParticleEmitter : Component
	{
		public float maxEnergy { get; set; }
	}
}
