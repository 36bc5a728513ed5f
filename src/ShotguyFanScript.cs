/*
 * Draws a crowd figure that bounces in place and drifts along x toward the nearest active
 * ShotGunHero, inside minXPos..maxXPos. It keeps its list of heroes the same way as the paparazzo
 * figure. In each fixed step it picks a target, applies gravity and a bounce, springs toward the
 * target's x plus a random offset, and turns its head toward the target. Its hands jitter at
 * random around where they started.
 */
using UnityEngine;
using System.Collections.Generic;


public class ShotguyFanScript : MonoBehaviour {

	GameObject Head;
	GameObject Body;
	GameObject HandL;
	GameObject HandR;
	
	Vector3 HandLoriginPoint;
	Vector3 HandRoriginPoint;
	
	float originY;
	
	Color myColor = new Color();


	float elasticness;
	float quickness;
	
	float XDISTANCE;
	float XSPEED;
	float OLDXSPEED;
	
	float targetReset;
	float targetX;
	
	/// <summary>
	/// Vertical speed in units per second; it starts downward.
	/// </summary>
	float fallspeed = -10;
	
	public Level level;
	
	public Transform followTransform;
	
	public List<Hero> _heroes = new List<Hero>();

	public float minXPos;
	public float maxXPos;
	
	void Awake()
	{
		level.onEntranceExitPointInitializedHero += handleOnInitializedHero;
	}

	void handleOnInitializedHero(Hero hero, EntranceExitPoint entranceExitPoint)
	{
		if(hero.GetType() == typeof(ShotGunHero))
		{
			_heroes.Add(hero);
			
			hero.onHeroDestroyed += handleOnHeroDestroyed;
		}
	}
	
	void handleOnHeroDestroyed(Hero hero) {
		if(_heroes.IndexOf(hero) != -1) {
			_heroes.Remove(hero);
		}
	}
	
	void Start () {
		targetX = Random.Range(-5.0f, 5.0f);
		elasticness = Random.Range(0.6f, 0.85f);
		quickness  = Random.Range(0.005f, 0.015f);
		
		originY = transform.position.y;

		Head = transform.FindChild("Head").gameObject;
		Body = transform.FindChild("Body").gameObject;
		HandL = transform.FindChild("HandL").gameObject;
		HandR = transform.FindChild("HandR").gameObject;
		
		HandLoriginPoint = HandL.transform.localPosition;
		HandRoriginPoint = HandR.transform.localPosition;
		
		myColor = new Color((Random.Range(0.6f, 1.0f)), (Random.Range(0.6f, 1.0f)), (Random.Range(0.6f, 1.0f)), 1);
		
		Head.GetComponent<tk2dSprite>().color = myColor;
		Body.GetComponent<tk2dSprite>().color = myColor;
		HandL.GetComponent<tk2dSprite>().color = myColor;
		HandR.GetComponent<tk2dSprite>().color = myColor;
		transform.position = new Vector3(Random.Range(minXPos, maxXPos), transform.position.y, transform.position.z);
	
	}

	void OnDrawGizmos () 
	{
		Debug.DrawLine(new Vector3(minXPos,transform.position.y, transform.position.z), new Vector3(maxXPos,transform.position.y, transform.position.z));

		Debug.DrawRay(new Vector3(minXPos, transform.position.y, transform.position.z),  Vector3.up * 2);
		Debug.DrawRay(new Vector3(maxXPos, transform.position.y, transform.position.z),  Vector3.up * 2);
	}
	
	void FixedUpdate () 
	{
		for(int i = 0; i < _heroes.Count; i++) {
			if(_heroes[i].gameObject.activeSelf) {
				// The figure's own transform marks "no target", so the first active hero replaces
				// it.
				if(followTransform == null || followTransform == transform) {
					followTransform = _heroes[i].transform;
				}
				else if (Vector2.Distance(transform.position, _heroes[i].transform.position) < Vector2.Distance(transform.position, followTransform.position)) {
					followTransform = _heroes[i].transform;
				}
			}
		}
		
		if(followTransform == null) {
			// Without a hero, the goal is the figure's own x plus targetX, so it wanders at
			// random.
			followTransform = transform;
		}
		
		transform.position += new Vector3(0,fallspeed*Time.deltaTime,0);
		// Gravity of 40 units/s².
		fallspeed -= 40*Time.deltaTime;
		
		if (transform.position.y < originY){
			transform.position = new Vector3(transform.position.x, originY, transform.position.z);
			// Bounces back up from originY. Example: at 6 units/s it rises for 6/40 = 0.15 s and
			// reaches 36/80 = 0.45 units.
			fallspeed = Random.Range(4f,8f);
		}
		
		targetReset ++;
		
		if (targetReset > 50){
			targetX = Random.Range(-5.0f, 5.0f);
			targetReset = 0;
		}
		
		XDISTANCE = Mathf.Clamp(followTransform.position.x + targetX,minXPos,maxXPos) - transform.position.x;

		
		// Same damped spring as the paparazzo, but quickness is random for each figure.
		XSPEED = OLDXSPEED*elasticness+XDISTANCE*quickness;
		
		if (Mathf.Sqrt(XDISTANCE*XDISTANCE) < 10){
		transform.position += new Vector3(XSPEED*20f*Time.deltaTime,0,0);
		}
		OLDXSPEED = XSPEED;
		
		// The head moves a tenth of the x distance to the target, clamped to ±0.5. For example, a
		// target 3 units to the right gives 0.3.
		Head.transform.localPosition = new Vector3((followTransform.position.x-transform.position.x)/10,Head.transform.localPosition.y, Head.transform.localPosition.z);
		
		if (Head.transform.localPosition.x > 0.5f){
			Head.transform.localPosition = new Vector3(0.5f,Head.transform.localPosition.y, Head.transform.localPosition.z);
		}
		
		if (Head.transform.localPosition.x < -0.5f){
			Head.transform.localPosition = new Vector3(-0.5f,Head.transform.localPosition.y, Head.transform.localPosition.z);
		}
		
		// Each hand gets a new random offset of up to 0.15 every step.
		HandL.transform.localPosition = HandLoriginPoint + new Vector3(Random.Range(-0.15f, 0.15f), Random.Range(-0.15f, 0.15f), HandLoriginPoint.z);
		HandR.transform.localPosition = HandRoriginPoint + new Vector3(Random.Range(-0.15f, 0.15f), Random.Range(-0.15f, 0.15f), HandRoriginPoint.z);
		
	
	}
}
