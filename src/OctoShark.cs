/*
 * Drives an octopus-style boss whose four SharkLeg tentacles follow the body. Every physics step
 * copies each leg's anchor transform into startPos and moves its endPos toward a target chosen by
 * octoState, which is set from outside. It also drops a missile that explodes with a short-lived
 * danger zone, toggles the contact danger and the hit box together, and maps a random target's x
 * to a lane index.
 */
using UnityEngine;

public class OctoShark : Boss {

	public OctoState octoState = OctoState.JumpUp;
	
	public GameObject head;
	public Danger danger;
	public Health health;

	public enum OctoState { JumpUp, JumpDown, AllFours };

	public SharkLeg leg1;
	public SharkLeg leg2;
	public SharkLeg leg3;
	public SharkLeg leg4;
	
	public Transform leg1Transform;
	public Transform leg2Transform;
	public Transform leg3Transform;
	public Transform leg4Transform;
	
	public Transform corner1;
	public Transform corner2;
	public Transform corner3;
	public Transform corner4;

	public GameObject missile;
	public SharkMissileExplosion missileExplosion;
	public Danger explosionDanger;

	protected override void Start ()
	{
		base.Start ();

		// Starts with the missile hidden and both the danger and health objects off, so the boss
		// cannot hurt or be hurt until enableDanger(true).
		missile.renderer.enabled = false;
		explosionDanger.gameObject.SetActive(false);
		enableDanger (false);
	}
	
	protected override void FixedUpdate ()
	{
		base.FixedUpdate ();
		
		leg1.startPos = leg1Transform.position;
		leg2.startPos = leg2Transform.position;
		leg3.startPos = leg3Transform.position;
		leg4.startPos = leg4Transform.position;

		if (octoState == OctoState.JumpUp) {
			// Inside FixedUpdate, Time.deltaTime gives the fixed step, so at 0.02 s each tip moves
			// at most 0.6 units toward the point 10 below its anchor.
			float angleSpeed = 30;
			
			leg1.endPos = Vector2.MoveTowards (leg1.endPos, leg1.startPos + new Vector2(0, -10), angleSpeed * Time.deltaTime);
			leg2.endPos = Vector2.MoveTowards (leg2.endPos, leg2.startPos + new Vector2(0, -10), angleSpeed * Time.deltaTime);
			leg3.endPos = Vector2.MoveTowards (leg3.endPos, leg3.startPos + new Vector2(0, -10), angleSpeed * Time.deltaTime);
			leg4.endPos = Vector2.MoveTowards (leg4.endPos, leg4.startPos + new Vector2(0, -10), angleSpeed * Time.deltaTime);
		}

		if (octoState == OctoState.JumpDown) {
			float angleSpeed = 30;
			
			// Here the tips head for 10 units above their anchors in world y.
			leg1.endPos = Vector2.MoveTowards (leg1.endPos, leg1.startPos + new Vector2(0, 10), angleSpeed * Time.deltaTime);
			leg2.endPos = Vector2.MoveTowards (leg2.endPos, leg2.startPos + new Vector2(0, 10), angleSpeed * Time.deltaTime);
			leg3.endPos = Vector2.MoveTowards (leg3.endPos, leg3.startPos + new Vector2(0, 10), angleSpeed * Time.deltaTime);
			leg4.endPos = Vector2.MoveTowards (leg4.endPos, leg4.startPos + new Vector2(0, 10), angleSpeed * Time.deltaTime);
		}
		
		if (octoState == OctoState.AllFours) {
			float angleSpeed = 50;
			
			// Each leg reaches for its own corner, faster, at 50 units per second.
			leg1.endPos = Vector2.MoveTowards (leg1.endPos, corner1.position, angleSpeed * Time.deltaTime);
			leg2.endPos = Vector2.MoveTowards (leg2.endPos, corner2.position, angleSpeed * Time.deltaTime);
			leg3.endPos = Vector2.MoveTowards (leg3.endPos, corner3.position, angleSpeed * Time.deltaTime);
			leg4.endPos = Vector2.MoveTowards (leg4.endPos, corner4.position, angleSpeed * Time.deltaTime);
		}
		
	}


	public void enableDanger (bool enabled) {
		danger.gameObject.SetActive (enabled);
		// The hit box is toggled with the danger, so the boss only takes damage while it is
		// dangerous.
		health.gameObject.SetActive (enabled);
	}


	public void dropMissile() {
		missile.transform.localPosition = new Vector3(missile.transform.localPosition.x, 35, missile.transform.localPosition.z);
		missile.renderer.enabled = true;
		
		Holoville.HOTween.HOTween.To(missile.transform, 1, new Holoville.HOTween.TweenParms()
		                             .Prop("localPosition", new Vector3(missile.transform.localPosition.x, 15, missile.transform.localPosition.z))
		                             .Ease(Holoville.HOTween.EaseType.Linear)
		                             .OnComplete(onMissileExplode)
		                             );
	}
	
	private void onMissileExplode() {
		missile.renderer.enabled = false;
		explosionDanger.gameObject.SetActive(true);
		missileExplosion.Explode ();
		
		// Turns the explosion danger off half a second after it appears; no follow-up move is
		// scheduled here.
		new CallDelayer().DelayCall(onMissileExploded, 0.5f);
	}
	
	private void onMissileExploded() {
		explosionDanger.gameObject.SetActive(false);
	}


	public int findHero() {
		Transform target = findRandomTarget ();
		if (target != null) {
			// Lane index from the target's x: below 12 is 0, above 22 is 1, and 12 to 22 inclusive
			// is 2, so x 15 gives 2.
			if (target.position.x < 12) {
				return 0;
			}
			else if (target.position.x > 22) {
				return 1;
			}
			else {
				return 2;
			}
		}

		// Without a target, a lane is picked at random, each equally likely.
		return new int[]{0, 1, 2}[Random.Range(0, 3)];
	}

}
