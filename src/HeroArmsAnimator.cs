/*
 * Picks an arm sprite variant and rotates the arm toward an aim direction. The owner pushes state
 * through write-only properties, and either flag setter re-picks the sprite. The high-definition
 * variant takes priority over one-handed, which overrides the default. Awake caches the sprite, so
 * setters must run after it.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dSprite))]
public class HeroArmsAnimator : MonoBehaviour {

	// PUBLIC -------------------
	
	// INSPECTOR -------------------
	public string spriteName;
	public string spriteNameHD;
	public string spriteNameOneHanded;
	
	//PRIVATE--------------
	
	tk2dSprite _sprite;
	bool _isHighDef;
	bool _isOneHanded;
	
	//-------UNITY CALLS---------------------------------------------------------

	void Awake() {
		_sprite = GetComponent<tk2dSprite>();
	}
	
	//--------PROPERTIES-------
	
	public bool isHighDef {
		set {
			_isHighDef = value;
			setSprite();
		}
	}
	
	public bool isOneHanded {
		set {
			_isOneHanded = value;
			setSprite();
		}
	}
	
	public Vector2 aimDirection {
		set {
			setAimDirection(value);
		}
	}
	
	void setSprite() {
		
		if (_isHighDef) {
			_sprite.SetSprite(spriteNameHD);
		} else if (_isOneHanded) {
			_sprite.SetSprite(spriteNameOneHanded);
		} else {
			_sprite.SetSprite(spriteName);
		}
	}
	
	void setAimDirection(Vector2 aimDirection) {
		
		// Only z is set, so any x or y rotation is cleared.
		transform.localEulerAngles = new Vector3(0f, 0f, MathLap.RotationVec2ToAngleInDegrees(aimDirection));
		
	}
}
