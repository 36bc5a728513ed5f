// Stand-in for Unity's Renderer: keeps whether it is enabled and its material(s); its bounds follow the transform. Nothing is drawn.
namespace UnityEngine
{
	public class Renderer : Component
	{
		bool _enabled = true;
		Material _sharedMaterial;
		bool _materialIsOwn;

		public bool enabled { get { return _enabled; } set { _enabled = value; } }

		public Material sharedMaterial
		{
			get { return _sharedMaterial; }
			set
			{
				_sharedMaterial = value;
				_materialIsOwn = false;
			}
		}

		// The first read gives this renderer its own copy of the shared material, as Unity does;
		// a material that is set is used as it is.
		public Material material
		{
			get
			{
				if (!_materialIsOwn && _sharedMaterial != null)
				{
					Material copy = new Material(_sharedMaterial);
					copy.name = _sharedMaterial.name + " (Instance)";
					_sharedMaterial = copy;
					_materialIsOwn = true;
				}
				return _sharedMaterial;
			}
			set
			{
				_sharedMaterial = value;
				_materialIsOwn = true;
			}
		}

		// World-space box around the mesh of this object's MeshFilter, or around a unit quad when there is no mesh or it is empty.
		public Bounds bounds
		{
			get
			{
				Bounds local = new Bounds(Vector3.zero, new Vector3(1f, 1f, 0f));
				MeshFilter filter = GetComponent<MeshFilter>();
				if (filter != null && filter.sharedMesh != null && filter.sharedMesh.vertexCount > 0)
					local = filter.sharedMesh.bounds;
				Transform t = transform;
				Vector3 lo = local.min, hi = local.max;
				Bounds world = new Bounds(t.TransformPoint(lo), Vector3.zero);
				for (int i = 1; i < 8; i++)
				{
					Vector3 corner = new Vector3((i & 1) != 0 ? hi.x : lo.x, (i & 2) != 0 ? hi.y : lo.y, (i & 4) != 0 ? hi.z : lo.z);
					world.Encapsulate(t.TransformPoint(corner));
				}
				return world;
			}
		}
	}
}
