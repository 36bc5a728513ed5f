using UnityEngine;

/// <summary>
/// Hurts a hero on contact: its object is put on the "Danger" layer, which the hero's danger trigger
/// watches. onHit tells the owner (a rock, a missile, a drone...) that it touched a hero.
/// </summary>
public class Danger : MonoBehaviour
{
	public delegate void HitDelegate();
	public event HitDelegate onHit;

	private void Awake()
	{
		gameObject.layer = LayerMask.NameToLayer("Danger");
	}

	/// <summary>
	/// Enable and Disable switch the colliders, so they also work before Awake.
	/// </summary>
	public void Enable()
	{
		setCollidersEnabled(true);
	}

	public void Disable()
	{
		setCollidersEnabled(false);
	}

	private void setCollidersEnabled(bool collidersEnabled)
	{
		foreach (Collider2D danger in GetComponents<Collider2D>())
		{
			danger.enabled = collidersEnabled;
		}
	}

	private void OnTriggerEnter2D(Collider2D otherCollider)
	{
		// The hero's danger trigger is the part of a hero that dangers kill.
		if (otherCollider.GetComponent<DangerColliderTrigger>() != null && onHit != null)
		{
			onHit();
		}
	}
}
