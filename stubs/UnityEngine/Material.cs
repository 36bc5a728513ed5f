// Stand-in for Unity's Material: a shader with named colour, texture and offset/scale properties that keep what is set.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		Shader _shader;
		readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
		readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();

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
			mainTextureOffset = source.mainTextureOffset;
			mainTextureScale = source.mainTextureScale;
		}

		// An unset colour reads as white, the default tint of Unity's shaders.
		public Color color { get { return Read(_colors, "_Color", Color.white); } set { _colors["_Color"] = value; } }
		public Texture mainTexture { get { return Read(_textures, "_MainTex", null); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get; set; }
		public Vector2 mainTextureScale { get; set; } = Vector2.one;

		// Whether the shader offers the property (a material without a shader offers what has been set on it).
		public bool HasProperty(string propertyName)
		{
			if (_shader != null)
				return _shader.HasProperty(propertyName);
			return _colors.ContainsKey(propertyName) || _textures.ContainsKey(propertyName);
		}

		public void SetTexture(string propertyName, Texture texture) { _textures[propertyName] = texture; }

		static T Read<T>(Dictionary<string, T> values, string propertyName, T unset)
		{
			T value;
			return values.TryGetValue(propertyName, out value) ? value : unset;
		}
	}
}
