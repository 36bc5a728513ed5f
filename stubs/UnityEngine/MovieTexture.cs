// Stand-in for Unity's MovieTexture: a silent, undrawn movie whose play position runs in real time up to the length read from its Ogg file.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MovieTexture : Texture
	{
		readonly bool _ready;
		// Length in seconds (0 when the file gives none).
		readonly float _duration;
		bool _playing;
		float _position;
		float _startedAt;

		// data: the movie file as read, or null when it could not be read.
		internal MovieTexture(byte[] data)
		{
			name = "";
			if (data != null && data.Length > 0)
			{
				_ready = true;
				_duration = ReadOggDuration(data);
			}
		}

		public bool isReadyToPlay { get { return _ready; } }

		// True from Play until Pause or Stop, or until the end of the movie.
		public bool isPlaying
		{
			get
			{
				if (_playing && CurrentPosition() >= _duration)
				{
					_playing = false;
					_position = 0f;
				}
				return _playing;
			}
		}

		// Starts, or goes on after Pause.
		public void Play()
		{
			if (_playing)
				return;
			_playing = true;
			_startedAt = Time.realtimeSinceStartup;
		}

		public void Pause()
		{
			if (!isPlaying)
				return;
			_position = CurrentPosition();
			_playing = false;
		}

		// Stops and rewinds.
		public void Stop()
		{
			_playing = false;
			_position = 0f;
		}

		float CurrentPosition()
		{
			if (!_playing)
				return _position;
			return _position + (Time.realtimeSinceStartup - _startedAt);
		}

		// Reads the length (the last granule position of each Theora or Vorbis stream) from an Ogg file.
		static float ReadOggDuration(byte[] d)
		{
			float duration = 0f;
			Dictionary<int, double[]> streams = new Dictionary<int, double[]>();
			Dictionary<int, long> lastGranule = new Dictionary<int, long>();
			int i = 0;
			while (i + 27 <= d.Length && d[i] == 'O' && d[i + 1] == 'g' && d[i + 2] == 'g' && d[i + 3] == 'S')
			{
				int headerType = d[i + 5];
				long granule = BitConverter.ToInt64(d, i + 6);
				int serial = BitConverter.ToInt32(d, i + 14);
				int segments = d[i + 26];
				int body = i + 27 + segments;
				if (body > d.Length)
					break;
				int bodyLength = 0;
				for (int s = 0; s < segments; s++)
					bodyLength += d[i + 27 + s];
				if ((headerType & 2) != 0 && body + 42 <= d.Length)
				{
					if (d[body] == 0x80 && d[body + 1] == 't' && d[body + 2] == 'h' && d[body + 3] == 'e')
					{
						// Theora: frame rate numerator and denominator, and the shift that splits a granule position.
						double rateNumerator = (uint)((d[body + 22] << 24) | (d[body + 23] << 16) | (d[body + 24] << 8) | d[body + 25]);
						double rateDenominator = (uint)((d[body + 26] << 24) | (d[body + 27] << 16) | (d[body + 28] << 8) | d[body + 29]);
						int shift = ((d[body + 40] & 3) << 3) | (d[body + 41] >> 5);
						streams[serial] = new double[] { rateNumerator, rateDenominator, shift };
					}
					else if (d[body] == 1 && d[body + 1] == 'v' && d[body + 2] == 'o' && d[body + 3] == 'r')
					{
						// Vorbis: samples a second.
						streams[serial] = new double[] { BitConverter.ToInt32(d, body + 12) };
					}
				}
				else if (granule > 0)
				{
					lastGranule[serial] = granule;
				}
				i = body + bodyLength;
			}
			foreach (KeyValuePair<int, long> last in lastGranule)
			{
				double[] info;
				if (!streams.TryGetValue(last.Key, out info))
					continue;
				double seconds;
				if (info.Length == 3)
				{
					int shift = (int)info[2];
					long frames = (last.Value >> shift) + (last.Value & ((1L << shift) - 1));
					seconds = info[0] > 0 ? frames * info[1] / info[0] : 0;
				}
				else
				{
					seconds = info[0] > 0 ? last.Value / info[0] : 0;
				}
				duration = Math.Max(duration, (float)seconds);
			}
			return duration;
		}
	}
}
