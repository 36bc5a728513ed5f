using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class WaterTop : MonoBehaviour
{
	private Mesh _mesh;
	private VerticePoint[] _verticePoints;

	private Level _level;
	[SerializeField]
	private float _yPos = 0;
	[SerializeField]
	private float _h = 0;

	private List<WobblePoint> _wobblePoints = new List<WobblePoint>();
	
	public float wobbleForce = 1;
	
	[System.Serializable]
	protected class WobblePoint
	{
		public float time = 0;
		public float x;
		public float amount = 1;
		
		public WobblePoint()
		{
			HOTween.To(this, 5, new TweenParms().Prop("amount", 0f));
		}
	}
	
	protected class VerticePoint
	{
		public float x;
		public float y;
		public int row;
		
		public VerticePoint(float x, float y, int row)
		{
			this.x = x;
			this.y = y;
			this.row = row;
		}
	}
	
	private void Awake()
	{
		if (_level != null)
		{
			_level.onInitializedHero += handleHeroInitialized;
		}
	}
	
	private void OnDestroy()
	{
		_level.onInitializedHero -= handleHeroInitialized;
		Destroy(renderer.sharedMaterial);
	}

	private void Update()
	{
		// The mesh is rebuilt from _verticePoints every frame, so vertex order must match the
		// order Create added points and uvs.
		MeshFilter filter = GetComponent( typeof( MeshFilter ) ) as MeshFilter;
		Mesh mesh = filter.mesh;
		Vector3[] vertices = mesh.vertices;

		// Runs backwards so RemoveAt does not skip the next entry; a point is dropped once its
		// tween has brought amount to zero.
		for (int i = _wobblePoints.Count - 1; i >= 0; i--)
		{
			if (_wobblePoints[i].amount != 0)
			{
				_wobblePoints[i].time += Time.deltaTime;
			}
			else
			{
				_wobblePoints.RemoveAt(i);
			}
		}

		for (int i = 0; i < _verticePoints.Length; i++)
		{
			// Rows 0 and 1 move fully; lower rows fade linearly, e.g. with _h = 4 row 2 gets 1-1/3
			// = 0.67 and row 4 gets 0.
			float depthAmt = 0.5f;
			if (_verticePoints[i].row == 0 || _verticePoints[i].row == 1)
			{
				depthAmt = 1;
			}
			else
			{
				// With _h of 1 this divides by zero; only rows 0 and 1 exist then, so the branch
				// is not reached.
				depthAmt = 1-(_verticePoints[i].row-1)/(_h-1);
			}

			float yOffset = 0;

			for (int j = 0; j < _wobblePoints.Count; j++)
			{
				// Wobble x is in world space while vertex x is local, hence the added transform
				// position.
				float dist = Mathf.Abs(transform.position.x+_verticePoints[i].x-_wobblePoints[j].x);
				// Influence falls off linearly and is zero from 5 units away, e.g. dist 2 gives
				// 0.6.
				float distAmt = Mathf.Max(0, 1-dist/5);

				// Cos(dist) makes ripples in space and Cos(time*4) makes them bob, scaled by the
				// fading amount.
				yOffset += _wobblePoints[j].amount * distAmt * Mathf.Cos(dist * 1) * Mathf.Cos(_wobblePoints[j].time * 4);
			}

			vertices[i] = new Vector3( _verticePoints[i].x , _verticePoints[i].y + yOffset * depthAmt, 0 );
		}

		mesh.vertices = vertices;
		mesh.RecalculateNormals();
	}
	


	/// <summary>
	/// Builds a w by h grid of blocks, each split into five strips of 0.2 width, four vertices per
	/// strip. The surface y is the top of the block, wy+h.
	/// </summary>
	public void Create( Level level, int wx, int wy, int w, int h, Texture2D texture)
	{
		_level = level;
		_level.onInitializedHero += handleHeroInitialized;
		_yPos = wy+h;
		_h = h;
		Mesh mesh = new Mesh();
		
		List<VerticePoint> verticePoints = new List< VerticePoint >();
		List<Vector2> uvs = new List< Vector2 >();
		List<Vector3> vertices = new List< Vector3 >();
		List<int> triangles = new List< int >();
		
		for ( float cw = 0; cw < w; cw += 1 )
		{
			for ( float ch = 0 ; ch < h ; ch += 1 )
			{
				//blocks per piece
				float ww = 0.2f;
				
				// Float steps of 0.2 may build up rounding, so the strip count per block is not
				// guaranteed to be exactly five.
				for ( float cww = 0 ; cww < 1 ; cww += ww )
				{
					if ( cw <= w-1 && ch <= h-1 )
					{
						// Index of this strip's first vertex; the two triangles use its four
						// vertices in the order added below.
						int p = vertices.Count;
						
						triangles.AddRange( new List< int >() {
							p ,
							p + 1,
							p + 2,
							p + 1,
							p + 3,
							p + 2
						}
						);
					}
					
					//top verts
					vertices.Add( new Vector3( -0.5f + cw + cww			, -0.5f + -ch 		, 0 ) );
					vertices.Add( new Vector3( -0.5f + cw + cww + ww	, -0.5f + -ch 		, 0 ) );
					
					//bottom verts
					vertices.Add( new Vector3( -0.5f + cw + cww			, -0.5f + -ch - 1 	, 0 ) );
					vertices.Add( new Vector3( -0.5f + cw + cww + ww	, -0.5f + -ch - 1 	, 0 ) );
					
					//top verts
					verticePoints.Add( new VerticePoint( -0.5f + cw + cww			, -0.5f + -ch 		, (int)ch ) );
					verticePoints.Add( new VerticePoint( -0.5f + cw + cww + ww	, -0.5f + -ch 		, (int)ch ) );
					
					//bottom verts
					verticePoints.Add( new VerticePoint( -0.5f + cw + cww			, -0.5f + -ch - 1 	, (int)ch+1 ) );
					verticePoints.Add( new VerticePoint( -0.5f + cw + cww + ww	, -0.5f + -ch - 1 	, (int)ch+1 ) );

					
					
					
					//cw = The block piece x
					//ch = The block piece y
					//cww = The offset along the block piece x
					float xx = 0;
					
					//work out the block type to use (first, middle or last)
					if ( cw == 0 )
					{
						xx = 0;
					}
					else if ( cw == w-1 )
					{
						xx = 0.75f;
					}
					else
					{
						xx = 0.25f;
					}
					
					// The texture is read as four columns of 0.25: first block at 0, middle at
					// 0.25, last at 0.75, each row 0.25 tall.
					uvs.Add( new Vector2( xx + 0.25f * cww					, 1 - ch * 0.25f  ) );
					uvs.Add( new Vector2( xx + 0.25f * cww + 0.25f * ww	, 1 - ch * 0.25f ) );
					
					uvs.Add( new Vector2( xx + 0.25f * cww					, 0.75f - ch * 0.25f  ) );
					uvs.Add( new Vector2( xx + 0.25f * cww + 0.25f * ww	, 0.75f - ch * 0.25f ) );
				}
			}
		}
		
		_verticePoints = verticePoints.ToArray();
		
		vertices = new List<Vector3>();
		for (int i = 0; i < _verticePoints.Length; i++)
		{
			vertices.Add(new Vector3(_verticePoints[i].x, _verticePoints[i].y, 0));
		}
		
		mesh.vertices = vertices.ToArray();
		mesh.triangles = triangles.ToArray();
		mesh.uv = uvs.ToArray();
		mesh.RecalculateBounds();
		
		MeshFilter wallFilter = (MeshFilter)transform.GetComponent( typeof( MeshFilter ) );
		wallFilter.mesh = mesh;
		
		//Set the block material
		renderer.sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
		renderer.sharedMaterial.mainTexture = texture;
		
		transform.localPosition = Vector3.zero;
		// Placed at the top edge so local y 0 is the water surface used by _yPos.
		transform.position = new Vector3( wx , wy+h , transform.position.z );
	}
	

	private void handleHeroInitialized(Hero hero)
	{
		hero.onHeroDestroyed += handleHeroDestroyed;
		hero.onGetInWater += handleOnGetInWater;
		hero.onGetOutWater += handleOnGetOutWater;
		hero.onTouchAcid += handleonTouchAcid;
	}
	private void handleHeroDestroyed(Hero hero)
	{
		hero.onHeroDestroyed -= handleHeroDestroyed;
		hero.onGetInWater -= handleOnGetInWater;
		hero.onGetOutWater -= handleOnGetOutWater;
		hero.onTouchAcid -= handleonTouchAcid;
	}
	
	private void handleOnGetInWater(Vector2 totalVelocity, Hero hero)
	{
		// Only heroes within 2 units of the surface height make ripples.
		if (Mathf.Abs(_yPos-hero.transform.position.y) < 2)
		{
			// Entering pushes the surface down, leaving lifts it, by 0.025 per unit of vertical
			// speed.
			addWobblePoint(hero.transform.position.x, -0.025f * Mathf.Abs(totalVelocity.y));
		}
	}
	
	private void handleOnGetOutWater(Vector2 totalVelocity, Hero hero)
	{
		if (Mathf.Abs(_yPos-hero.transform.position.y) < 2)
		{
			addWobblePoint(hero.transform.position.x, 0.025f * Mathf.Abs(totalVelocity.y));
		}
	}
	
	private void handleonTouchAcid(Vector2 totalVelocity, Hero hero)
	{
		if (Mathf.Abs(_yPos-hero.transform.position.y) < 2)
		{
			addWobblePoint(hero.transform.position.x, -0.025f * Mathf.Abs(totalVelocity.y));
		}
	}
	
	private void addWobblePoint(float x, float amount)
	{
		// The constructor starts a 5 second tween of amount to 0; the value set next is what that
		// tween then fades from.
		WobblePoint wobblePoint = new WobblePoint();
		wobblePoint.x = x;
		wobblePoint.amount = amount;
		_wobblePoints.Add(wobblePoint);
	}
}
