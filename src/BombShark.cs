/*
 * Runs one bomb-shark attack as a chain of timed steps. Attack centres the follow camera and
 * schedules jumpUp, which tweens the body upward and schedules dropMissile. When the missile's
 * fall completes, the missile explodes, which schedules both the danger shutoff and jumpDown. From
 * an Attack call at 0 seconds, the body rises at 3, the missile falls at 5 and explodes at 6, the
 * danger zone turns off at 6.5, and the body dives back at 8, reaching y -13 at 9.
 */
using UnityEngine;

public class BombShark : Boss
{
	public GameObject body;
	public CamBounds followCamBounds;
	public GameObject missile;
	public SharkMissileExplosion missileExplosion;
	public Danger explosionDanger;
	public tk2dSprite bodySprite;

	public void Attack() {
		followCamBounds.horizontalSnapPos = CamBounds.HorizontalSnapPos.Center;
		new CallDelayer().DelayCall(jumpUp, 3);
	}

	private void jumpUp () {
		bodySprite.SetSprite("BombShark0002");
		// Unflipped scale for the rise; jumpDown sets y scale to -1 so the same body points
		// downward on the way back.
		body.transform.localScale = new Vector3(1, 1, 1);
		body.transform.position = new Vector3(body.transform.position.x, -13, body.transform.position.z);
		Holoville.HOTween.HOTween.To(body.transform, 1, new Holoville.HOTween.TweenParms().Prop("position", new Vector3(body.transform.position.x, 40, body.transform.position.z)).Ease(Holoville.HOTween.EaseType.Linear));
		new CallDelayer().DelayCall(dropMissile, 2);
	}

	private void dropMissile() {
		// The missile always restarts from local y 35 and falls 20 units to 15 in one second.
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

		new CallDelayer().DelayCall(onMissileExploded, 0.5f);

		new CallDelayer().DelayCall(jumpDown, 2);
	}

	private void onMissileExploded() {
		explosionDanger.gameObject.SetActive(false);
	}
	
	private void jumpDown () {
		bodySprite.SetSprite("BombShark0001");
		body.transform.localScale = new Vector3(1, -1, 1);
		body.transform.position = new Vector3(body.transform.position.x, 40, body.transform.position.z);
		Holoville.HOTween.HOTween.To(body.transform, 1, new Holoville.HOTween.TweenParms().Prop("position", new Vector3(body.transform.position.x, -13, body.transform.position.z)).Ease(Holoville.HOTween.EaseType.Linear));
	}
}
