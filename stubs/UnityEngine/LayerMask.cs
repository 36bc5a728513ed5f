// Stand-in for Unity's LayerMask: a 32-bit layer bit mask, with the layer names of Unity's built-in layers and the game's own.
namespace UnityEngine
{
	public struct LayerMask
	{
		// Layer names by number: Unity's built-in layers (0-5) and the named layers that the game's files ask for.
		static readonly string[] _layerNames = new string[32]
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"SolidGround", "Danger", "", "", "", "", "", "",
			"", "", "", "", "", "", "", "",
			"", "", "", "", "", "", "", ""
		};

		int _mask;

		public int value
		{
			get { return _mask; }
			set { _mask = value; }
		}

		public static implicit operator int(LayerMask mask) { return mask._mask; }

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask mask;
			mask._mask = intVal;
			return mask;
		}

		// The layer's number, or -1 for an unknown name.
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
				return -1;
			for (int i = 0; i < _layerNames.Length; i++)
				if (_layerNames[i] == layerName)
					return i;
			return -1;
		}

		// The layer's name, or "" for an unnamed or unknown layer.
		public static string LayerToName(int layer)
		{
			if (layer < 0 || layer >= _layerNames.Length)
				return "";
			return _layerNames[layer];
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string name in layerNames)
			{
				int layer = NameToLayer(name);
				if (layer != -1)
					mask |= 1 << layer;
			}
			return mask;
		}
	}
}
