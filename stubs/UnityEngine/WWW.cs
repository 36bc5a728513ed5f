// Stand-in for Unity's WWW: fetches a file:// URL or a plain file path at once; other URLs fail, as there is no network here.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		readonly string _url;
		readonly byte[] _bytes;
		readonly string _error;
		MovieTexture _movie;

		public WWW(string url)
		{
			_url = url;
			_bytes = new byte[0];
			string path = null;
			try
			{
				Uri uri;
				if (Uri.TryCreate(url, UriKind.Absolute, out uri) && !uri.IsFile)
				{
					_error = "Cannot connect to destination host";
					return;
				}
				path = uri != null && uri.IsFile ? uri.LocalPath : url;
				_bytes = File.ReadAllBytes(path);
			}
			catch (Exception e)
			{
				_bytes = new byte[0];
				_error = "Couldn't open file " + (path ?? url) + ": " + e.Message;
			}
		}

		public string url { get { return _url; } }

		// The whole file is read in the constructor.
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }

		// Null when the data arrived, else what went wrong.
		public string error { get { return _error; } }

		public byte[] bytes { get { return _bytes; } }
		public string text { get { return Encoding.UTF8.GetString(_bytes); } }

		// The data as a movie (the same object each time).
		public MovieTexture movie
		{
			get
			{
				if (_movie == null)
					_movie = new MovieTexture(_error == null ? _bytes : null);
				return _movie;
			}
		}

		public void Dispose() { }
	}
}
