using UnityEngine;

/// <summary>
/// Hit points of anything that beams, shotgun blasts, rainbows and explosions can damage: they find
/// it on the collider they hit and call ApplyDamage. It runs out once, then stays killed until Reset.
/// </summary>
public class Health : MonoBehaviour
{
	public delegate void KilledDelegate(Health health);
	public delegate void LosingHealthDelegate(Health health, float amount);

	public event KilledDelegate onKilled;
	/// <summary>
	/// Raised on every damaging hit with the amount left after it (a steady beam raises it every frame).
	/// </summary>
	public event LosingHealthDelegate onLosingHealth;

	/// <summary>
	/// The amount a fresh or reset Health starts with; a beam takes 1 a second.
	/// </summary>
	public float maxAmount = 1f;

	private float _amount;
	private bool _isKilled;

	/// <summary>
	/// What is left, from maxAmount down to 0.
	/// </summary>
	public float amount
	{
		get { return _amount; }
	}

	/// <summary>
	/// What is left as a share of maxAmount, from 1 down to 0.
	/// </summary>
	public float health
	{
		get { return maxAmount > 0f ? _amount / maxAmount : 0f; }
	}

	private void Awake()
	{
		_amount = maxAmount;
	}

	public void Reset()
	{
		_amount = maxAmount;
		_isKilled = false;
	}

	/// <summary>
	/// Ignored while this component is disabled and once killed.
	/// </summary>
	public void ApplyDamage(float damage)
	{
		if (!enabled || _isKilled || damage <= 0f)
		{
			return;
		}

		_amount = Mathf.Max(0f, _amount - damage);

		if (onLosingHealth != null)
		{
			onLosingHealth(this, _amount);
		}

		// A handler may have reset or killed it already.
		if (_amount <= 0f && !_isKilled)
		{
			_isKilled = true;

			if (onKilled != null)
			{
				onKilled(this);
			}
		}
	}
}
