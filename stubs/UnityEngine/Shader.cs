// Stand-in for Unity's Shader: a named shader asset with the properties that its materials offer; nothing is compiled.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> _found = new Dictionary<string, Shader>();

		readonly HashSet<string> _properties = new HashSet<string>();

		Shader(string shaderName)
		{
			name = shaderName;
			_properties.Add("_MainTex");
			// Unity's plain unlit shaders have no tint colour; the others do.
			if (shaderName != "Unlit/Texture" && shaderName != "Unlit/Transparent" && shaderName != "Unlit/Transparent Cutout")
				_properties.Add("_Color");
		}

		// The shader of that name; the same object each time until it is destroyed.
		public static Shader Find(string name)
		{
			Shader shader;
			if (!_found.TryGetValue(name, out shader) || shader == null)
			{
				shader = new Shader(name);
				_found[name] = shader;
			}
			return shader;
		}

		internal bool HasProperty(string propertyName) { return _properties.Contains(propertyName); }
	}
}
