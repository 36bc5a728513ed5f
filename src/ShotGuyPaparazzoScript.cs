/*
 * Draws a background figure that follows the nearest active ShotGunHero along x, inside
 * minXPos..maxXPos. It learns about heroes from the level's initialisation event and drops them
 * when they are destroyed. In each fixed step it picks a target, mirrors itself to face it, and
 * then either chases or snaps. Each step has a 3% chance to switch between running and snapping.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShotGuyPaparazzoScript : MonoBehaviour {

	Color myColor = new Color();

	/// <summary>
	/// Random per figure in Start; together with quickness it sets how springy the chase is.
	/// </summary>
	float elasticness;
	float quickness;
	
	float XDISTANCE;
	float XSPEED;
	float OLDXSPEED;
	
	float targetReset;
	float targetX;
	
	string facing = "right";
	string State = "running";
	
	GameObject body;
	GameObject snapper;
	
	public Level level;

	public List<Hero> _heroes = new List<Hero>();

	Transform _followTransform;

	public float minXPos;
	public float maxXPos;

	
	void Awake()
	{
		level.onEntranceExitPointInitializedHero += handleOnInitializedHero;
	}

	void OnDestroy() {
		level.onEntranceExitPointInitializedHero -= handleOnInitializedHero;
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
		elasticness = Random.Range(0.8f, 0.9f);
		
		quickness  = 0.01f;

		body = transform.FindChild("Body").gameObject;
		snapper = transform.FindChild("Snapper").gameObject;
		myColor = new Color((Random.Range(0.6f, 1.0f)), (Random.Range(0.6f, 1.0f)), (Random.Range(0.6f, 1.0f)), 1);
		
		body.GetComponent<tk2dSprite>().color = myColor;
		snapper.GetComponent<tk2dSprite>().color = myColor;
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
		// A target is kept until a closer active hero is found; it is not dropped when its hero is
		// deactivated.
		for(int i = 0; i < _heroes.Count; i++) {
			if(_heroes[i].gameObject != null && _heroes[i].gameObject.activeSelf) {
				if(_followTransform == null) {
					_followTransform = _heroes[i].transform;
				}
				else if (Vector2.Distance(transform.position, _heroes[i].transform.position) < Vector2.Distance(transform.position, _followTransform.position)) {
					_followTransform = _heroes[i].transform;
				}
			}
		}
		
		// With no ShotGunHero seen yet, the figure stays still.
		if(_followTransform == null) {
			return;
		}

		if(facing == "right"){
			transform.localScale = new Vector3(0.4f,0.4f,0.4f);
		}
		else 
		{
			transform.localScale = new Vector3(-0.4f,0.4f,0.4f);
		}
		
		if (State == "running"){
			chaseGuy();
		}
		
		if (State == "snapping"){
			snapGuy();
		}


	
	}
	
	void chaseGuy(){
		
		snapper.SetActive(false);
		
		if (transform.position.x > _followTransform.position.x){
			facing = "left";
		}
		else {
			facing = "right";
		}
		body.GetComponent<tk2dSpriteAnimator>().Play("Running");
		
		targetReset ++;
		
		// A new random x offset is chosen every 51 fixed steps, so the figure hovers around the
		// hero instead of sitting on it.
		if (targetReset > 50){
			targetX = Random.Range(-5.0f, 5.0f);
			targetReset = 0;
		}
		
		XDISTANCE = Mathf.Clamp(_followTransform.position.x + targetX,minXPos,maxXPos) - transform.position.x;

		
		// Damped spring: example with speed 0, elasticness 0.85 and quickness 0.01 at distance 4
		// gives 0.04. At a 0.02 s step that moves the figure 0.04 × 20 × 0.02 = 0.016 units.
		XSPEED = OLDXSPEED*elasticness+XDISTANCE*quickness;
		
		// Takes the absolute distance; the figure does not move while the goal is 10 or more units
		// away.
		if (Mathf.Sqrt(XDISTANCE*XDISTANCE) < 10){
		transform.position += new Vector3(XSPEED*20f*Time.deltaTime,0,0);
		}
		OLDXSPEED = XSPEED;

		if (Random.value > 0.97f){
			State = "snapping";
			
		}
		
		// Tilts the snapper to a new random angle between -30 and 30 degrees each step.
		snapper.transform.eulerAngles = new Vector3(0,0,Random.Range(-30f,30f));
	}
	
	void snapGuy(){
		body.GetComponent<tk2dSpriteAnimator>().Play("Snapping");
		snapper.SetActive(true);
		
		
		if (Random.value > 0.97f){
			State = "running";
		}
		
	}
}
