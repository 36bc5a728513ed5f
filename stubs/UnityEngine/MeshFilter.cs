// Stand-in for Unity's MeshFilter: holds the mesh of its object; reading mesh gives this filter its own copy, as Unity does.
namespace UnityEngine
{
	public class MeshFilter : Component
	{
		Mesh _sharedMesh;
		bool _meshIsOwn;

		public Mesh sharedMesh
		{
			get { return _sharedMesh; }
			set
			{
				_sharedMesh = value;
				_meshIsOwn = false;
			}
		}

		public Mesh mesh
		{
			get
			{
				if (_sharedMesh == null)
				{
					_sharedMesh = new Mesh();
					_meshIsOwn = true;
				}
				else if (!_meshIsOwn)
				{
					Mesh copy = new Mesh();
					copy.name = _sharedMesh.name + " Instance";
					copy.vertices = _sharedMesh.vertices;
					copy.normals = _sharedMesh.normals;
					copy.uv = _sharedMesh.uv;
					copy.triangles = _sharedMesh.triangles;
					copy.bounds = _sharedMesh.bounds;
					_sharedMesh = copy;
					_meshIsOwn = true;
				}
				return _sharedMesh;
			}
			set
			{
				_sharedMesh = value;
				_meshIsOwn = true;
			}
		}
	}
}
