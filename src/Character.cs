/*
 * Base for level characters: Unity callbacks forward to protected virtual lowercase methods that
 * subclasses override. A Level must arrive through LateAwake or the level field before Start.
 */
using UnityEngine;

public class Character : MonoBehaviour {
	protected Level _level;
	public Level level;
	
	protected Vector2 _position;
	
	// ____________________________________ M O N O
	
	void Awake() {
		awake();
	}
	
	protected virtual void awake() {
		
	}
	
	public void LateAwake(Level level) {
		lateAwake(level);
	}
	
	protected virtual void lateAwake(Level level) {
		_level = level;
	}
	
	void Start()	{
		start();
	}
	
	protected virtual void start() {
		// A level set in the inspector wins over one passed to LateAwake.
		if (this.level != null) {
			lateAwake(this.level);
		}
		
		if (this._level == null) {
			throw new UnityException("Missing reference to level (no late awake?)" + gameObject.name);
		}
	}
	
	void Update() {
		update();
	}
	
	protected virtual void update() {
		_position = (Vector2)transform.position;
	}
	
	public void FixedUpdate() {
		fixedUpdate();
	}
	
	protected virtual void fixedUpdate() {
		
	}
}
