// Stand-in for Unity (UnityEngine): particles and audio; they hold their state only.

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public Color startColor = Color.white;
		public float emissionRate = 10;
		public float startSpeed = 5;

		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Clear() { }
	}

	// The legacy particle emitter (tracers).
	public class ParticleEmitter : Component
	{
		public bool emit = true;
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public float pitch = 1;

		public bool isPlaying { get; private set; }

		/// <summary>
		/// Plays no sound, and isPlaying stays true until Stop, unlike Unity, where it clears when
		/// the clip ends.
		/// </summary>
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }

		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	public class AudioListener : Behaviour
	{
	}
}
