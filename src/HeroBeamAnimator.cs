/*
 * Fires a 2D beam from a gun end and animates it. Each frame it steps a ray forward in 0.5-unit
 * steps, bending its direction near grav balls, until it hits a collider or reaches a length cap,
 * then rebuilds a ribbon mesh along the resulting points. Setting isFiring switches particles,
 * glow, torch, looped sound, a light effect and camera shake on or off through
 * startFiring/stopFiring. While firing, Update damages and notifies whatever the beam hits and
 * places a shield 1.5 units back from the beam end. When a BeamDuel is assigned, the drawn length
 * comes from the duel, and the duel is stopped once the full beam no longer reaches a beam target
 * or shield.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent (typeof (MeshFilter))]
public class HeroBeamAnimator : MonoBehaviour
{
	/// <summary>
	/// Texture flip period in seconds; each of the two textures takes half of it.
	/// </summary>
	private readonly float TEXTURESWICHANIMDURATION = 1.0f / 24.0f;
	/// <summary>
	/// Length of each raycast step, and so the spacing between consecutive beam points and mesh
	/// cross-sections.
	/// </summary>
	private readonly float BEAMPOINTSDISTANCE       = 0.5f;
	/// <summary>
	/// At 0.5 units per step this cap is reached after 100 points.
	/// </summary>
	private readonly float MAXBEAMLENGTH            = 50.0f;
	/// <summary>
	/// Size of the reusable hit buffer; a step that returns more hits than this only examines the
	/// first ten.
	/// </summary>
	private readonly int MAXBEAMHITS                = 10;
	/// <summary>
	/// Caps both the march loop and the mesh size; 500 steps of 0.5 cover 250 units, so the 50-unit
	/// cap normally ends the march first.
	/// </summary>
	private readonly int MAXBEAMSEGMENTS            = 500;
	/// <summary>
	/// Offset applied on each side of the centre line when building the ribbon edges.
	/// </summary>
	private readonly float BEAMWIDTH                = 1.0f;
	public float beamDuelForce             = 1.0000f;
	
	private readonly float CAMSHAKEAMOUNT           = 0.25f;
	private readonly float DAMAGEAMOUNT             = 1.0f;
	
	private Vector2        _aimDirection;     // Aiming direction in local object space notation; has to be normalized!
	private bool           _isFiring;
	/// <summary>
	/// Holds the firing state recorded in OnDisable so that OnEnable can resume the beam.
	/// </summary>
	private bool           _wasFiring;
	private bool           _isDying;
	private Vector2        _hitPoint;
	private SceneManager   _sceneManager;
	private SoundManager   _soundManager;
	private SoundManager.SoundHandle _beamSoundHandle;
	private Level          _level;
	private MeshFilter     _meshFilter;
	/// <summary>
	/// Two vertices per beam point, reused every frame and pushed to the mesh by drawBeam.
	/// </summary>
	private Vector3[]      _vertices;
	private LightManager   _lightManager;
	private LightEffect    _lightEffect;
	public BeamTarget      beamTarget;
	public ParticleSystem  beamParticleSystem;
	public ParticleSystem  beamPopParticleSystem;
	public MeshRenderer    radialGlow;
	public Torch           torch;
	public Transform       beamGunEndTransform;
	public LayerMask       beamLayerMaskInclCamera;
	public LayerMask       beamLayerMask;
	public Texture2D       texture1;
	public Texture2D       texture2;
	public AudioClip       beamSound;
	public HeroBeamShield  shield;
	/// <summary>
	/// Colliders on these objects are skipped by the raycast so that the beam can pass through
	/// them.
	/// </summary>
	public GameObject[]    gameObjectsToIgnore;
	public LightColors     lightColors;
	
	private RaycastHit2D[]        _beamHits;
	private List<Vector2>         _beamPoints;
	private List<Vector2>         _beamPoints1;
	private List<Vector2>         _beamPoints2;
	private Texture2D             _texture1;
	private Texture2D             _texture2;
	/// <summary>
	/// Cleared at the start of each Update and set by raycastBeam only while firing.
	/// </summary>
	public GameObject             _goBeingHit;
	private BeamDuel              _beamDuel;
	
	
	public GameObject goBeingHit
	{
		get
		{
			return _goBeingHit;
		}
	}
	
	public BeamDuel beamDuel
	{
		get
		{
			return _beamDuel;
		}
		set
		{
			_beamDuel = value;
		}
	}
	
	public Vector2 aimDirection
	{			
		get
		{
			return _aimDirection.normalized;
		} 		
		set
		{
			_aimDirection = value.normalized;
		}
	}
	
	public bool isFiring
	{
		get
		{
			return _isFiring;
		}
		set
		{
			// Only transitions act. startFiring refuses while dying, so setting true then leaves
			// _isFiring false.
			if(!_isFiring && value)
			{
				startFiring();
			} 
			else if(_isFiring && !value) 
			{
				stopFiring();
			}
		}
	}
	
	public bool isDying
	{
		set
		{
			_isDying = value;
			// Setting false again does not restart the beam; only a later isFiring transition
			// does.
			if(_isDying && _isFiring)
			{
				stopFiring();
			}
		}
	}
	
	public enum LightColors
	{
		Blue,
		Black,
		Red
	}
	
	void Awake()
	{
		_sceneManager = ObjectPool.sceneManager;
		_soundManager = ObjectPool.soundManager;
		_lightManager = ObjectPool.lightManager;
		List<Color> colorList = new List<Color>();
		if(lightColors == LightColors.Blue)
		{
			colorList = new List<Color>(
				new Color[2] { new Color(0.5f, 0.9f, 1.0f, 1.0f), new Color(0.6f, 0.9f, 1.0f, 1.0f) }
				);
		} else if (lightColors == LightColors.Black)
		{
			colorList = new List<Color>(
				new Color[2] { new Color(0.0f, 0.0f, 0.0f, 1.0f), new Color(0.2f, 0.2f, 0.2f, 1.0f) }
				);
		} else if (lightColors == LightColors.Red)
		{
			colorList = new List<Color>(
				new Color[2] { new Color(1.0f, 0.5f, 0.5f, 1.0f), new Color(1.0f, 0.7f, 0.7f, 1.0f) }
				);
		}
		// Built once and shared, so that stopFiring stops the same effect that startFiring played.
		_lightEffect = new LightEffect(colorList, 
				LightEffect.LightAnimation.CycleThroughColors, 0.05f, true);
		
		_meshFilter = GetComponent<MeshFilter>(); 
		// Needs _meshFilter, which is assigned on the line above.
		setupMesh();
		_beamHits     = new RaycastHit2D[MAXBEAMHITS];
		_beamPoints   = new List<Vector2>();
		_beamPoints1  = new List<Vector2>();
		_beamPoints2  = new List<Vector2>();
		setTexture           (texture1);
		// Zeroes the local x and y offsets and keeps z.
		transform.localPosition = new Vector3(0, 0, transform.localPosition.z);
	}
	
	void OnEnable()
	{
		if(_wasFiring)
		{
			startFiring();
		}
	}
	
	void OnDisable()
	{
		// Must be read before stopFiring clears _isFiring.
		_wasFiring = _isFiring;
		stopFiring();
	}
	
	void OnDestroy()
	{
		// Accessing .material gives this renderer its own material instance, which is destroyed
		// here along with the object.
		Destroy(GetComponent<MeshRenderer>().material);
		Destroy(shield.gameObject);
		stopFiring();
	}
	
	void Start()
	{
		// Save needed values
		_level   = _sceneManager.currentLevelLoader.level;
		
		// Fix particle system parenting
		beamParticleSystem.transform.parent = _level.transform;
		beamParticleSystem.Stop();
		
		// Hide ball
		radialGlow.enabled = false;
		
		if(torch != null)
		{
			torch.gameObject.SetActive(false);
		}
	}
	
	private void setupMesh()
    {
		// 501 cross-sections with two vertices each, and 500 quads of two triangles each. For
		// segment 0 the triangles are (0,1,3) and (0,3,2).
		_vertices = new Vector3[(MAXBEAMSEGMENTS + 1) * 2];
		Vector2[] uv1 = new Vector2[(MAXBEAMSEGMENTS + 1) * 2];
		int[] tris = new int[MAXBEAMSEGMENTS * 6];
		for(int i = 0; i < MAXBEAMSEGMENTS + 1; i++)
		{
			// U equals the cross-section index, so the texture is laid once per step along the
			// beam.
			uv1[i * 2]     = new Vector2(i, 0);
			uv1[i * 2 + 1] = new Vector2(i, 1);
		}
		for(int i = 0; i < MAXBEAMSEGMENTS; i++)
		{
			tris[i * 6]     = i * 2;
			tris[i * 6 + 1] = i * 2 + 1;
			tris[i * 6 + 2] = i * 2 + 3;
			
			tris[i * 6 + 3] = i * 2;
			tris[i * 6 + 4] = i * 2 + 3;
			tris[i * 6 + 5] = i * 2 + 2;
		}
		_meshFilter.mesh.name      = "MagnetBeam";
		_meshFilter.mesh.vertices  = _vertices;
		_meshFilter.mesh.uv        = uv1;
		_meshFilter.mesh.triangles = tris;
		
		// The vertices move every frame without the bounds being recalculated, so a very large box
		// keeps the mesh from being culled.
		_meshFilter.mesh.bounds    = new Bounds(Vector3.zero, Vector3.one * 999);
	}
	
	
	private void startFiring()
	{
		if(!_isFiring && !_isDying)
		{
			beamParticleSystem.Play();
			if(beamPopParticleSystem != null)
			{
				beamPopParticleSystem.Emit(1);
			}
			radialGlow.enabled = true;
			if(torch != null)
			{
				torch.gameObject.SetActive(true);
			}
			
			// The returned handle is kept so that stopFiring can stop this looped sound.
			_beamSoundHandle = _soundManager.PlaySoundEffect(beamSound, true);
			_lightManager.PlayLightEffect(_lightEffect);
			
			_isFiring = true;
			
			startShaking();
		}
	}
		
	private void stopFiring()
	{
		if(_isFiring)
		{
			beamParticleSystem.Stop();
			radialGlow.enabled = false;
			if(torch != null)
			{
				torch.gameObject.SetActive(false);
			}
			
			_soundManager.StopSoundEffect(ref _beamSoundHandle);
			_lightManager.StopLightEffect(_lightEffect);
			
			_isFiring = false;
			
			stopShaking();
		}
	}
	
	private void startShaking()
	{
		// _level is only set in Start, so calls that come earlier from OnEnable or OnDisable skip
		// the shake.
		if(_level != null && _level.gameCam != null)
		{
			_level.gameCam.shakeChannels[GameCam.SHAKECHANNEL_BEAM].Play(true, CAMSHAKEAMOUNT);
		}
	}
	
	private void stopShaking()
	{
		if(_level != null && _level.gameCam != null)
		{
			_level.gameCam.shakeChannels[GameCam.SHAKECHANNEL_BEAM].Stop(true, CAMSHAKEAMOUNT);
		}
	}
	
	private void setTexture(Texture2D texture)
	{
		GetComponent<MeshRenderer>().material.SetTexture("_MainTex", texture);
	}
	
	public void StopBeamDuel()
	{
		_beamDuel.StopDuel();
	}
	
	void Update()
	{
		_goBeingHit = null;
		
		// Texture Animation
		Texture2D curTexture;
		// With a period of about 0.0417, fixedTime 0.02 falls in the first half and shows
		// texture1, while 0.04 falls in the second half and shows texture2.
		if(Time.fixedTime % TEXTURESWICHANIMDURATION < TEXTURESWICHANIMDURATION / 2)
		{
			curTexture = texture1;
		} 
		else 
		{
			curTexture = texture2;
		}
		setTexture(curTexture);

		Vector2 beamPoint     = Vector2.zero;
		Vector2 beamDirection = Vector2.zero;
		GameObject tmpGoHit = null;
		float totalBeamLenght = 0;
		// Runs every frame, even when not firing, with shields ignored, so _hitPoint keeps
		// following the aim.
		totalBeamLenght = raycastBeam(_beamPoints, ref beamPoint, ref beamDirection, ref tmpGoHit, MAXBEAMLENGTH, true);
		_hitPoint = beamPoint;
		
		// Beam logic
		if(_isFiring)
		{	
			// Without a duel the beam is cast again with shields counted, so an opposing shield
			// can block it.
			if(_beamDuel == null)
			{			
				// Raycast and Draw Beam
				totalBeamLenght = raycastBeam(_beamPoints, ref beamPoint, ref beamDirection, ref tmpGoHit, MAXBEAMLENGTH, false);
				drawBeam(_beamPoints, beamDirection);
				
				_hitPoint = beamPoint;
				beamParticleSystem.transform.position = new Vector3(_hitPoint.x, _hitPoint.y, beamParticleSystem.transform.position.z);
				
				// GoHit
				if(tmpGoHit != null)
				{
					if(tmpGoHit.GetComponent<Health>() != null)
					{
						// Scaling by deltaTime gives one damage unit per second of contact.
						tmpGoHit.GetComponent<Health>().ApplyDamage(DAMAGEAMOUNT * Time.deltaTime);
					}
					
					// Every notification path that applies is called: a target on the object, one
					// reached through a reference, or a shield's target.
					if(tmpGoHit.GetComponent<BeamTarget>() != null)
					{
						tmpGoHit.GetComponent<BeamTarget>().BeingHitWithBeam(this.beamTarget, this);
					}
					
					if(tmpGoHit.GetComponent<BeamTargetRef>() != null)
					{
						tmpGoHit.GetComponent<BeamTargetRef>().beamTarget.BeingHitWithBeam(this.beamTarget, this);
					}
					
					if(tmpGoHit.GetComponent<HeroBeamShield>() != null)
					{
						tmpGoHit.GetComponent<HeroBeamShield>().beamTarget.BeingHitWithBeam(this.beamTarget, this);
					}
				}
				
				
			} 
			else 
			{
				// Get BeamDuel gamePoint
				totalBeamLenght = raycastBeam(_beamPoints, ref beamPoint, ref beamDirection, ref tmpGoHit, (_beamDuel.beam1 == this ? _beamDuel.beamLength : _beamDuel.oppBeamLength), true, true);
				drawBeam(_beamPoints, beamDirection);
				beamParticleSystem.transform.position = new Vector3(beamPoint.x, beamPoint.y, beamParticleSystem.transform.position.z);
				raycastBeam(_beamPoints, ref beamPoint, ref beamDirection, ref tmpGoHit, MAXBEAMLENGTH, false, true);
				
				// _beamDuel is not cleared on this path; it is only reset once firing stops.
				if(tmpGoHit == null)
				{
					StopBeamDuel();	
				} else {
					if(tmpGoHit.GetComponent<BeamTarget>() == null && tmpGoHit.GetComponent<BeamTargetRef>() == null && tmpGoHit.GetComponent<HeroBeamShield>() == null)
					{
						StopBeamDuel();	
					}
				}
			}
			
			// Recasting to 1.5 units short of the end places the shield there; a beam of length 10
			// is cast to 8.5. This overwrites _beamPoints, which is safe because the mesh has
			// already been drawn.
			if(totalBeamLenght > 2.0f)
			{
				raycastBeam(_beamPoints, ref beamPoint, ref beamDirection, ref tmpGoHit, totalBeamLenght - 1.5f, true);
				shield.transform.position = new Vector3(beamPoint.x, beamPoint.y, shield.transform.position.z);
				shield.direction = beamDirection;
			}
		} else {
			_goBeingHit = null;
			
			// Reset beam duel
			if(_beamDuel != null)
			{
				_beamDuel.StopDuel();
				_beamDuel = null;
			}
		}	
		
		// Shield and beam visibility follow the firing state every frame.
		shield.gameObject.SetActive(_isFiring);
		renderer.enabled            = _isFiring;
		
	}

	
	/// <summary>
	/// Marches from the gun end in fixed steps, filling beamPoints, and returns the summed length
	/// of the polyline. beamPoint and beamDirection end as the last point and heading.
	/// </summary>
	private float raycastBeam(List<Vector2> beamPoints, ref Vector2 beamPoint, ref Vector2 beamDirection, 
		ref GameObject goBeingHit, float maxBeamLenght, 
		bool ignoreShield = true, bool ignoreSolidGround = false)
	{
		// Variables
		bool beamComplete = false;
		
		// Firstpoint is always the gun
		beamPoint = beamGunEndTransform.position;
		Vector2 beamDirNonNormal = _aimDirection;
		// Turns the local aim into world space by undoing this transform's z rotation.
		beamDirection = MathLap.RotateVec2(beamDirNonNormal, -transform.eulerAngles.z);
		beamPoints.Clear();
		beamPoints.Add(beamPoint);
		goBeingHit = null;
		
		for(int i = 0; i < MAXBEAMSEGMENTS && !beamComplete; i++)
		{
			// Layermask: If beam is in camview yet, add camview beamlayer
			LayerMask curLayerMask = beamLayerMask;
			Vector3 beamEndScrPos = _level.gameCam.camera.WorldToViewportPoint(beamPoint);
			Rect  screenRect   = new Rect(0, 0, 1, 1);
			// Once the current point is inside the viewport (0..1 on both axes), the mask that
			// also includes the camera layer is used.
			if(screenRect.Contains(beamEndScrPos))
			{
				curLayerMask = beamLayerMaskInclCamera;
			}
			
			int beamHits = Physics2D.RaycastNonAlloc(beamPoint, beamDirection, _beamHits, BEAMPOINTSDISTANCE, curLayerMask);
			
			// check if a hit object is valid!
			bool hittingObject = false;
			RaycastHit2D curHit = new RaycastHit2D();
			if(Debug.isDebugBuild && beamHits > _beamHits.Length)
			{
				Debug.LogWarning("More beam hits than could be handled! Consider raising MAXBEAMHITS?!");
			}
			
			// Takes the first valid entry in buffer order and stops looking at the rest.
			for(int j = 0; j < _beamHits.Length && j < beamHits; j++)
			{
				RaycastHit2D beamHit = _beamHits[j];
				if(beamHit.collider != null)
				{
					bool invalidHit = false;
					if(System.Array.IndexOf(gameObjectsToIgnore, beamHit.collider.gameObject) != -1)
					{
						invalidHit = true;
					}
					if(ignoreSolidGround && beamHit.collider.gameObject.layer == LayerMask.NameToLayer("SolidGround"))
					{
						invalidHit = true;
					}
					
					HeroBeamShield beamShield = beamHit.collider.GetComponent<HeroBeamShield>();
					// With shields counted, a shield blocks only when its direction is within 20
					// degrees of the opposite of this beam's own shield direction; otherwise the
					// beam passes through it.
					if(ignoreShield)
					{
						// Beam doesnt hit any shield if toggled
						if(beamShield != null)
						{
							invalidHit = true;
						}
					} else {
						// Beam only gets ignored if shields direction is opposite + a treshold
						if(beamShield != null && Vector2.Angle(beamShield.direction, -shield.direction) > 20.0f)
						{
							invalidHit = true;
						}
					}
						
					if(!invalidHit)
					{
						hittingObject = true;
					}
				}
				if(hittingObject)
				{
					curHit = beamHit;
					break;
				}
			}
			
			if(hittingObject && curHit.collider != null)
			{
				// HIT logic
				beamPoint = curHit.point;
				beamPoints.Add(beamPoint);
				beamComplete = true;
				// The goBeingHit out value is also set only while firing, so casts made while idle
				// report null.
				if(_isFiring)
				{
					_goBeingHit = goBeingHit = curHit.collider.gameObject;
				}
			} else {
				// Add gravball force
				for(int j = 0; j < _level.itemsGenerator.gravBalls.Count; j++)
				{
					GravBall 	curGravBall      = _level.itemsGenerator.gravBalls[j];
					float 		beamAngle        = MathLap.RotationVec2ToAngleInDegrees(beamDirection)+180;
					float 		ballAngle        = MathLap.RotationVec2ToAngleInDegrees(((Vector2)curGravBall.transform.position - beamPoint).normalized)+180;
					float 		beamBallAngleDiff= beamAngle-ballAngle;
					while(beamBallAngleDiff < 0)
					{
						beamBallAngleDiff+=360;
					}
					float       maxBendingAngle = 8;
					float 		angleFromCenter = Mathf.Clamp(maxBendingAngle - Vector2.Distance(beamPoint, curGravBall.transform.position), 0, maxBendingAngle);
					if(Vector2.Distance(beamPoint, curGravBall.transform.position) >= 0 
						&& beamBallAngleDiff > 20f && beamBallAngleDiff < 340)
					{
						if(beamBallAngleDiff > 180)
						{
							beamDirection = MathLap.RotateVec2(beamDirection, -angleFromCenter);
						} else {
							beamDirection = MathLap.RotateVec2(beamDirection, angleFromCenter);
						}
					}
				}

				// No hit logic
				if(beamPoints.Count * BEAMPOINTSDISTANCE >= maxBeamLenght)
				{
					beamPoint = beamPoint + (maxBeamLenght - (beamPoints.Count - 1) * BEAMPOINTSDISTANCE) * beamDirection;
					beamComplete = true;
				} else {
					beamPoint = beamPoint + BEAMPOINTSDISTANCE * beamDirection;
				}
				beamPoints.Add(beamPoint);
			}
		}
		
		// Calc totalLength
		float totalLenght = 0;
		for(int i = 0; i < beamPoints.Count - 1; i++)
		{
			totalLenght += Vector2.Distance(beamPoints[i], beamPoints[i+1]);
		}
		return totalLenght;
	}
	
	/// <summary>
	/// Offsets each point sideways to form two edge polylines, then writes them into the vertex
	/// buffer in local space.
	/// </summary>
	private void drawBeam(List<Vector2> beamPoints, Vector2 beamDirection)
	{
		if(beamPoints.Count > 0)
		{
			_beamPoints1.Clear();
			_beamPoints2.Clear();
			// Calc plane2 points
			for(int i = 0; i < beamPoints.Count - 1; i++)
			{
				Vector2 beamPoint1;
				Vector2 beamPoint2;
				if(i == 0)
				{
					// The first point uses the aim rotated into world space, matching the initial
					// direction of the raycast.
					beamPoint1 = beamPoints[i] + BEAMWIDTH * MathLap.RotateVec2(_aimDirection, 90 - transform.eulerAngles.z);
					beamPoint2 = beamPoints[i] + BEAMWIDTH * MathLap.RotateVec2(_aimDirection, -90 - transform.eulerAngles.z);
				} else {
					// Inner points use the direction from the previous point to the next one, so
					// the joints bend smoothly.
					beamPoint1 = beamPoints[i] + BEAMWIDTH * MathLap.RotateVec2((beamPoints[i+1] - beamPoints[i-1]).normalized, 90);
					beamPoint2 = beamPoints[i] + BEAMWIDTH * MathLap.RotateVec2((beamPoints[i+1] - beamPoints[i-1]).normalized, -90);		
				}
				_beamPoints1.Add(beamPoint1);
				_beamPoints2.Add(beamPoint2);
			}
			_beamPoints1.Add(beamPoints[beamPoints.Count - 1] + BEAMWIDTH * MathLap.RotateVec2(beamDirection, 90));
			_beamPoints2.Add(beamPoints[beamPoints.Count - 1] + BEAMWIDTH * MathLap.RotateVec2(beamDirection, -90));
			
			// Draw beam
			Vector3 beamPoint1ProjectedOnPlane = new Vector3();
			Vector3 beamPoint2ProjectedOnPlane = new Vector3();
			for(int i = 0; i < MAXBEAMSEGMENTS + 1; i++)
			{
				if(i < _beamPoints1.Count)
				{
					// Converts back to local space by subtracting the position and reapplying the
					// z rotation.
					beamPoint1ProjectedOnPlane = MathLap.RotateVec2(_beamPoints1[i] - (Vector2)transform.position, transform.eulerAngles.z);
				} 
				if (i < _beamPoints2.Count)
				{
					beamPoint2ProjectedOnPlane = MathLap.RotateVec2(_beamPoints2[i] - (Vector2)transform.position, transform.eulerAngles.z); 
				}
				
				// Indices past the last point repeat the last edge vertices, collapsing unused
				// quads to zero area.
				_vertices[i * 2 	]  = beamPoint1ProjectedOnPlane;
				_vertices[i * 2 + 1]  = beamPoint2ProjectedOnPlane;
			}
			_meshFilter.mesh.vertices = _vertices;
		}
	}
}
