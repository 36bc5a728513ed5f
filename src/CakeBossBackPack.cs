using UnityEngine;

public class CakeBossBackpack : MonoBehaviour
{
	public CakeBossBody body;
	public tk2dSprite back;
	public tk2dSprite front;
	public CakeBossMissile[] missiles;
	public float damageTone = -0.25f;
	
	private Vector3 _originalPosition;
	private float _oldTone;
	private float _tone = 1;
	private int _missile;
	
	private void Awake()
	{
		_originalPosition = transform.localPosition;
	}
	
	private void Update()
	{
		// Colors are reapplied only when the tone changes.
		if (_oldTone != _tone)
		{
			// Each hit lowers the tone, so with damageTone -0.25 the tint goes 1, 0.75, 0.5.
			Color c = new Color(_tone, _tone, _tone);
			back.color = c;
			front.color = c;
		
			_oldTone = _tone;
		}
		
		// The backpack follows the body's local x and y plus its own starting offset.
		transform.localPosition = new Vector3(body.transform.localPosition.x + _originalPosition.x, body.transform.localPosition.y + _originalPosition.y, transform.localPosition.z);
	}
	
	public void Fire()
	{
		// Restarts the volley from the first missile; calling it mid-volley restarts the count.
		_missile = 0;
		
		fireMissile();
	}
	
	private void fireMissile()
	{
		if (_missile < missiles.Length)
		{
			missiles[_missile].Fire();
			++_missile;
			
			// Missiles fire one by one, 0.2 seconds apart, until every one has fired.
			new CallDelayer().DelayCall(fireMissile, 0.2f);
		}
	}
	
	public void DoDamage()
	{
		_tone += damageTone;
	}
	
	public void Kill()
	{
		for (int i = 0; i < missiles.Length; ++i)
		{
			missiles[i].Kill();
		}
	}
}
