// Stand-in for Unity's AudioClip: a sound asset with a name and a length; it holds no samples and nothing is heard.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		int _samples;
		int _frequency;

		AudioClip()
		{
		}

		// Length in seconds.
		public float length { get { return _frequency > 0 ? _samples / (float)_frequency : 0f; } }

		// A clip of lengthSamples samples at frequency samples a second (the host makes clips this way).
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip._samples = lengthSamples;
			clip._frequency = frequency;
			return clip;
		}
	}
}
