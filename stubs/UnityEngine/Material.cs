// Stand-in for Unity's Material: a shader with named colour, texture, offset/scale and float properties that keep what is set.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		Shader _shader;
		readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
		readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector2> _offsets = new Dictionary<string, Vector2>();
		readonly Dictionary<string, Vector2> _scales = new Dictionary<string, Vector2>();
		readonly Dictionary<string, float> _floats = new Dictionary<string, float>();

		public Material(Shader shader)
		{
			_shader = shader;
			name = "";
		}

		// A copy of source: same shader, same property values.
		public Material(Material source)
		{
			_shader = source._shader;
			name = source.name;
			foreach (KeyValuePair<string, Color> p in source._colors) _colors[p.Key] = p.Value;
			foreach (KeyValuePair<string, Texture> p in source._textures) _textures[p.Key] = p.Value;
			foreach (KeyValuePair<string, Vector2> p in source._offsets) _offsets[p.Key] = p.Value;
			foreach (KeyValuePair<string, Vector2> p in source._scales) _scales[p.Key] = p.Value;
			foreach (KeyValuePair<string, float> p in source._floats) _floats[p.Key] = p.Value;
		}

		public Shader shader { get { return _shader; } set { _shader = value; } }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

		// Whether the shader offers the property (a material without a shader offers what has been set on it).
		public bool HasProperty(string propertyName)
		{
			if (_shader != null)
				return _shader.HasProperty(propertyName);
			return _colors.ContainsKey(propertyName) || _textures.ContainsKey(propertyName) || _floats.ContainsKey(propertyName);
		}

		public void SetColor(string propertyName, Color color) { _colors[propertyName] = color; }

		// An unset colour reads as white, the default tint of Unity's shaders.
		public Color GetColor(string propertyName)
		{
			Color c;
			return _colors.TryGetValue(propertyName, out c) ? c : Color.white;
		}

		public void SetTexture(string propertyName, Texture texture) { _textures[propertyName] = texture; }

		public Texture GetTexture(string propertyName)
		{
			Texture t;
			return _textures.TryGetValue(propertyName, out t) ? t : null;
		}

		public void SetTextureOffset(string propertyName, Vector2 offset) { _offsets[propertyName] = offset; }

		public Vector2 GetTextureOffset(string propertyName)
		{
			Vector2 v;
			return _offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero;
		}

		public void SetTextureScale(string propertyName, Vector2 scale) { _scales[propertyName] = scale; }

		public Vector2 GetTextureScale(string propertyName)
		{
			Vector2 v;
			return _scales.TryGetValue(propertyName, out v) ? v : Vector2.one;
		}

		public void SetFloat(string propertyName, float value) { _floats[propertyName] = value; }

		public float GetFloat(string propertyName)
		{
			float f;
			return _floats.TryGetValue(propertyName, out f) ? f : 0f;
		}
	}
}
