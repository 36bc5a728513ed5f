// Stand-in for Unity's WWW: fetches a file:// URL or a plain file path at once; other URLs fail, as there is no network here.
using System;
using System.IO;

namespace UnityEngine
{
	public class WWW
	{
		readonly byte[] _bytes;
		readonly string _error;
		MovieTexture _movie;

		public WWW(string url)
		{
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

		// The whole file is read in the constructor.
		public bool isDone { get { return true; } }

		// Null when the data arrived, else what went wrong.
		public string error { get { return _error; } }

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
	}
}
