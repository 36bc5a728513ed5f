using UnityEngine;

/// <summary>
/// Base of everything ItemsGenerator builds from a level's item data (spikes, boosters, blocks,
/// hats...). The generator sets itemsGenerator and itemData, then calls Reset, StartItem when the
/// level starts and StopItem before the item goes back to the pool.
/// </summary>
public class Item : MonoBehaviour
{
	[HideInInspector]
	public ItemsGenerator itemsGenerator;
	[HideInInspector]
	public ItemsGenerator.ItemData itemData;

	protected bool _isCollected;

	public bool isCollected
	{
		get { return _isCollected; }
	}

	/// <summary>
	/// Puts the item back as it is at the start of the level; subclasses call base.Reset() first.
	/// </summary>
	public virtual void Reset()
	{
		_isCollected = false;
	}

	public virtual void StartItem()
	{
	}

	public virtual void StopItem()
	{
	}
}
