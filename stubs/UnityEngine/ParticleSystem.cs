// Stand-in for Unity's ParticleSystem: keeps its settings and play state and counts the particles emitted; nothing is simulated or drawn.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		// Play on awake is on by default, so a new system plays until it is told otherwise.
		bool _playing = true;
		bool _controlled;
		bool _paused;
		int _particleCount;
		float _emissionRate = 10f;
		bool _enableEmission = true;
		bool _loop = true;
		bool _playOnAwake = true;
		Color _startColor = Color.white;
		float _startSize = 1f;
		float _startSpeed = 5f;
		float _startLifetime = 5f;
		float _duration = 5f;

		public bool isPlaying { get { return _playing; } }
		public bool isPaused { get { return _paused; } }
		public bool isStopped { get { return !_playing && !_paused; } }
		public int particleCount { get { return _particleCount; } }

		public float emissionRate { get { return _emissionRate; } set { _emissionRate = value; } }
		public bool enableEmission { get { return _enableEmission; } set { _enableEmission = value; } }
		public bool loop { get { return _loop; } set { _loop = value; } }
		public bool playOnAwake
		{
			get { return _playOnAwake; }
			set
			{
				_playOnAwake = value;
				if (!_controlled)
					_playing = value;
			}
		}
		public Color startColor { get { return _startColor; } set { _startColor = value; } }
		public float startSize { get { return _startSize; } set { _startSize = value; } }
		public float startSpeed { get { return _startSpeed; } set { _startSpeed = value; } }
		public float startLifetime { get { return _startLifetime; } set { _startLifetime = value; } }
		public float duration { get { return _duration; } }

		// Play, Stop, Pause and Clear also act on the particle systems below this one unless told not to.
		public void Play() { Play(true); }

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem system in Targets(withChildren))
			{
				system._controlled = true;
				system._playing = true;
				system._paused = false;
			}
		}

		public void Stop() { Stop(true); }

		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem system in Targets(withChildren))
			{
				system._controlled = true;
				system._playing = false;
				system._paused = false;
			}
		}

		public void Pause() { Pause(true); }

		public void Pause(bool withChildren)
		{
			foreach (ParticleSystem system in Targets(withChildren))
			{
				system._controlled = true;
				if (system._playing)
				{
					system._playing = false;
					system._paused = true;
				}
			}
		}

		public void Clear() { Clear(true); }

		public void Clear(bool withChildren)
		{
			foreach (ParticleSystem system in Targets(withChildren))
				system._particleCount = 0;
		}

		// Emits count particles at once.
		public void Emit(int count)
		{
			if (count > 0)
				_particleCount += count;
		}

		ParticleSystem[] Targets(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new ParticleSystem[] { this };
		}
	}
}
