// Stand-in for Unity's AudioClip: a sound asset with a name and a length; it holds no samples and nothing is heard.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		int _samples;
		int _channels;
		int _frequency;

		AudioClip()
		{
		}

		public int samples { get { return _samples; } }
		public int channels { get { return _channels; } }
		public int frequency { get { return _frequency; } }
		public bool isReadyToPlay { get { return true; } }

		// Length in seconds.
		public float length { get { return _frequency > 0 ? _samples / (float)_frequency : 0f; } }

		// A clip of lengthSamples samples at frequency samples a second (the host makes clips this way).
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip._samples = lengthSamples;
			clip._channels = channels;
			clip._frequency = frequency;
			return clip;
		}

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			return Create(name, lengthSamples, channels, frequency, stream);
		}
	}
}
