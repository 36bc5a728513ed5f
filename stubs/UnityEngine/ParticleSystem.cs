// Stand-in for Unity's ParticleSystem: keeps its play state; nothing is simulated or drawn.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		// Play on awake is on by default, so a new system plays until it is told otherwise.
		bool _playing = true;

		public bool isPlaying { get { return _playing; } }

		// Play and Stop also act on the particle systems below this one.
		public void Play() { SetPlaying(true); }

		public void Stop() { SetPlaying(false); }

		// Emitted particles are neither simulated nor drawn, so none are kept.
		public void Emit(int count) { }

		void SetPlaying(bool playing)
		{
			foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>(true))
				system._playing = playing;
		}
	}
}
