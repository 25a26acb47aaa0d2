// Stand-in for the Unity engine: audio clips, sources and the listener; state only, no sound.
namespace UnityEngine {
	public class AudioClip : Object {
		public int samples { get; private set; }
		public int frequency { get; private set; }
		public float length { get { return frequency == 0 ? 0 : (float)samples / frequency; } }

		/// <summary>
		/// channels and stream are ignored; Unity keeps the channel count on the clip.
		/// </summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
			return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
		}
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1;
		public float pitch = 1;
		public bool loop;
		int _Offset;
		float _PlayStart;
		bool _Playing;

		// The stand-in's record: the clip last played as a one-shot.
		public AudioClip lastOneShot { get; private set; }

		public bool isPlaying { get { return _Playing && clip != null && (loop || Time.time - _PlayStart < clip.length); } }

		public int timeSamples {
			get { return isPlaying && clip.samples > 0 ? (_Offset + (int)((Time.time - _PlayStart) * clip.frequency)) % clip.samples : _Offset; }
			set { _Offset = value; _PlayStart = Time.time; }
		}

		public void Play() {
			_Playing = true;
			_PlayStart = Time.time;
		}

		public void Stop() {
			_Offset = timeSamples;
			_Playing = false;
		}

		/// <summary>
		/// Only records the clip; Unity plays it once through this source.
		/// </summary>
		public void PlayOneShot(AudioClip oneShot) { lastOneShot = oneShot; }
	}

	public static class AudioListener {
		public static float volume = 1;
	}
}
