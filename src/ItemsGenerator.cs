/*
 * Keeps a list of item records (cell position plus type) for a width-by-height grid and turns them
 * into pooled game objects parented under this component. AddItem, RemoveItem, SetDimensions and
 * Translate edit the records; AddItem and RemoveItem can start the build coroutine for a single
 * record, while Build and Initialize run it for every record. The build coroutine first takes old
 * objects out (all children, or only those tied to one record). It then fetches one pooled object
 * per record from "Items/" plus the type name, places it at the cell centre, adds it to the item
 * list (and GravBall objects to their own list) and finally raises onBuildComplete. destroy hands
 * the objects back to the pool, and two mapping methods convert between saved item names and
 * environment-specific types.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/* For new item types:
 * 		1. Create item script
 * 		2. Add to ItemType in ItemsGenerator
 * 		3. Update itemNameToItemType and itemTypeToItemName in ItemsGenerator
 */

[Serializable]
public class ItemsGenerator : MonoBehaviour
{
	/// <summary>
	/// Subscribers get the generator when a build coroutine finishes; in yielding builds the call
	/// comes 0.25 seconds after the last item is placed.
	/// </summary>
	public delegate void BuildCompleteDelegate(ItemsGenerator itemsGenerator);
	public event BuildCompleteDelegate onBuildComplete;
	
	/// <summary>
	/// The member name, via ToString, is the pool resource path and the built object's name, so
	/// renaming a member changes which resource is loaded. Unity stores serialized enums as their
	/// numbers, so renumbering remaps saved records. None is what itemNameToItemType returns for an
	/// unknown name.
	/// </summary>
	public enum ItemType
	{
		SpikesUp = 0,
		SpikesDown = 1,
		SpikesLeft = 2,
		SpikesRight = 3,
		SpikesSnowUp = 4,
		SpikesSnowDown = 5,
		SpikesSnowLeft = 6,
		SpikesSnowRight = 7,
		BreakableBlock = 8,
		SpikesSpaceShipUp = 9,
		SpikesSpaceShipDown = 10,
		SpikesSpaceShipLeft = 11,
		SpikesSpaceShipRight = 12,
		BoosterTopRight = 13,
		BoosterTopLeft = 14,
		BoosterBottomRight = 15,
		BoosterBottomLeft = 16,
		TractorBeamLeft = 17,
		TractorBeamRight = 18,
		TractorBeamUp = 19,
		TractorBeamDown = 20,
		RotatorBlockCW = 21,
		RotatorBlockCCW = 22,
		SpikesCaveUp = 23,
		SpikesCaveDown = 24,
		SpikesCaveLeft = 25,
		SpikesCaveRight = 26,
		Wood = 27,
		Torch = 28,
		ChangeSpikesUpDown = 29,
		ChangeSpikesLeftRight = 30,
		MinecraftCube = 31,
		GravBall = 32,
		Mine = 33,
		SpikesLairUp = 34,
		SpikesLairDown = 35,
		SpikesLairLeft = 36,
		SpikesLairRight = 37,
		SpikesCakeTownUp = 38,
		SpikesCakeTownDown = 39,
		SpikesCakeTownLeft = 40,
		SpikesCakeTownRight = 41,
		GingerbreadConcrete = 42,
		Cake = 43,
		GutsMine = 44,
		SpikesGutsUp = 45,
		SpikesGutsDown = 46,
		SpikesGutsLeft = 47,
		SpikesGutsRight = 48,
		SpikesArtUp = 49,
		SpikesArtDown = 50,
		SpikesArtLeft = 51,
		SpikesArtRight = 52,
		Hat = 53,
		None = 54
	}

	/// <summary>
	/// One record per grid cell. The built Item holds this same instance, so build's identity
	/// comparisons and Translate's coordinate changes reach the placed object too.
	/// </summary>
	[Serializable]
	public class ItemData
	{
		public int x;
		public int y;
		public ItemType itemType;

		public ItemData(int x, int y, ItemType itemType)
		{
			this.x = x;
			this.y = y;
			this.itemType = itemType;
		}
	}

	[SerializeField] private int _width;
	[SerializeField] private int _height;			
	/// <summary>
	/// Multiplies the x and y local scale of each built item; positions are not scaled.
	/// </summary>
	[SerializeField] private int _scale = 1;
	/// <summary>
	/// The records every build works from; AddItem keeps one record per cell by reusing an existing
	/// one.
	/// </summary>
	[SerializeField] private List<ItemData> _itemData = new List<ItemData>();
	[SerializeField] private	List<Item> _items = new List<Item>();
	/// <summary>
	/// Not serialized, so it is refilled only by build.
	/// </summary>
	private List<GravBall> _gravBalls = new List<GravBall>();
	[SerializeField] public Level level;
	
	private HatsManager _hatsManager;
	/// <summary>
	/// Set during build when any record is a Hat, then compared with HatsManager.
	/// </summary>
	private bool _hasHat;
	
	/// <summary>
	/// Checked before each record in the build loop; once set, the remaining records are skipped
	/// but onBuildComplete is still raised.
	/// </summary>
	private bool _abortBuilding;
	
	/// <summary>
	/// In yielding builds a frame is yielded once the per-frame counter exceeds this value; with 1
	/// the counter reaches 2 before yielding, so two items are placed per frame.
	/// </summary>
	private float _loadSpeed = 1;

	public List<Item> items { get { return _items; } }
	public List<GravBall> gravBalls { get { return _gravBalls; } }

	/// <summary>
	/// Starts the items already in the serialized list, such as those saved with the scene.
	/// </summary>
	private void Start ()
	{
		foreach (Item item in _items)
		{
			item.StartItem();
		}
	}
	
	/// <summary>
	/// Every check runs and the last match wins. The four spike names pick a variant for the
	/// environment, and any environment not listed keeps the plain variant; for example
	/// "SpikesLeft" in Snow gives SpikesSnowLeft (6). Any name with no branch here, such as one for
	/// Hat or GravBall, returns None.
	/// </summary>
	public ItemType itemNameToItemType(string itemName, LevelData.Environment environment)
	{
		ItemType itemType = ItemType.None;
		
		// UP SPIKES
		if (itemName == "SpikesUp")
		{
			itemType = ItemType.SpikesUp;
			
			if (environment == LevelData.Environment.Factory) itemType = ItemType.SpikesUp;
			if (environment == LevelData.Environment.Snow) itemType = ItemType.SpikesSnowUp;
			if (environment == LevelData.Environment.Cave) itemType = ItemType.SpikesCaveUp;
			if (environment == LevelData.Environment.Cake) itemType = ItemType.SpikesCakeTownUp;
			if (environment == LevelData.Environment.Spaceship) itemType = ItemType.SpikesSpaceShipUp;
		}
		
		// DOWN SPIKES
		if (itemName == "SpikesDown")
		{
			itemType = ItemType.SpikesDown;
			
			if (environment == LevelData.Environment.Factory) itemType = ItemType.SpikesDown;
			if (environment == LevelData.Environment.Snow) itemType = ItemType.SpikesSnowDown;
			if (environment == LevelData.Environment.Cave) itemType = ItemType.SpikesCaveDown;
			if (environment == LevelData.Environment.Cake) itemType = ItemType.SpikesCakeTownDown;
			if (environment == LevelData.Environment.Spaceship) itemType = ItemType.SpikesSpaceShipDown;
		}
		
		// LEFT SPIKES
		if (itemName == "SpikesLeft")
		{
			itemType = ItemType.SpikesLeft;
			
			if (environment == LevelData.Environment.Factory) itemType = ItemType.SpikesLeft;
			if (environment == LevelData.Environment.Snow) itemType = ItemType.SpikesSnowLeft;
			if (environment == LevelData.Environment.Cave) itemType = ItemType.SpikesCaveLeft;
			if (environment == LevelData.Environment.Cake) itemType = ItemType.SpikesCakeTownLeft;
			if (environment == LevelData.Environment.Spaceship) itemType = ItemType.SpikesSpaceShipLeft;
		}
		
		// RIGHT SPIKES
		if (itemName == "SpikesRight")
		{
			itemType = ItemType.SpikesRight;
			
			if (environment == LevelData.Environment.Factory) itemType = ItemType.SpikesRight;
			if (environment == LevelData.Environment.Snow) itemType = ItemType.SpikesSnowRight;
			if (environment == LevelData.Environment.Cave) itemType = ItemType.SpikesCaveRight;
			if (environment == LevelData.Environment.Cake) itemType = ItemType.SpikesCakeTownRight;
			if (environment == LevelData.Environment.Spaceship) itemType = ItemType.SpikesSpaceShipRight;
		}
		
		// BREAKABLE BLOCK
		if (itemName == "BreakableBlock") itemType = ItemType.BreakableBlock;

		// BOOSTERS
		if (itemName == "BoosterTopLeft") itemType = ItemType.BoosterTopLeft;
		if (itemName == "BoosterTopRight") itemType = ItemType.BoosterTopRight;
		if (itemName == "BoosterBottomLeft") itemType = ItemType.BoosterBottomLeft;
		if (itemName == "BoosterBottomRight") itemType = ItemType.BoosterBottomRight;
		
		// GINGERBREAD CONCRETE
		if (itemName == "GingerbreadConcrete") itemType = ItemType.GingerbreadConcrete;
		
		// TRACTORBEAMS
		if (itemName == "TractorBeamUp") itemType = ItemType.TractorBeamUp;
		if (itemName == "TractorBeamDown") itemType = ItemType.TractorBeamDown;
		if (itemName == "TractorBeamLeft") itemType = ItemType.TractorBeamLeft;
		if (itemName == "TractorBeamRight") itemType = ItemType.TractorBeamRight;

		// MINE
		if (itemName == "Mine") itemType = ItemType.Mine;
		
		// TORCH
		if (itemName == "Torch") itemType = ItemType.Torch;
		
		// WOOD
		if (itemName == "Wood") itemType = ItemType.Wood;
		
		// CAKE
		if (itemName == "Cake") itemType = ItemType.Cake;
		
		// ROTATOR BLOCK
		if (itemName == "RotatorBlockCW") itemType = ItemType.RotatorBlockCW;
		if (itemName == "RotatorBlockCCW") itemType = ItemType.RotatorBlockCCW;

		// SPIKE CONVERTERS
		if (itemName == "ChangeSpikesUpDown") itemType = ItemType.ChangeSpikesUpDown;
		if (itemName == "ChangeSpikesLeftRight") itemType = ItemType.ChangeSpikesLeftRight;
		
		return itemType;
	}

	/// <summary>
	/// Collapses each spike variant to its direction name, so a round trip can change the variant:
	/// SpikesCaveUp becomes "SpikesUp", which in a Snow environment maps back to SpikesSnowUp.
	/// Types with no branch return an empty string.
	/// </summary>
	public string itemTypeToItemName(ItemType itemType)
	{
		string itemName = string.Empty;
		
		// UP SPIKES
		if (itemType == ItemType.SpikesUp ||
		    itemType == ItemType.SpikesSnowUp ||
		    itemType == ItemType.SpikesCaveUp ||
		    itemType == ItemType.SpikesCakeTownUp ||
		    itemType == ItemType.SpikesSpaceShipUp)
		{
			itemName = "SpikesUp";
		}
		
		// DOWN SPIKES
		if (itemType == ItemType.SpikesDown ||
		    itemType == ItemType.SpikesSnowDown ||
		    itemType == ItemType.SpikesCaveDown ||
		    itemType == ItemType.SpikesCakeTownDown ||
		    itemType == ItemType.SpikesSpaceShipDown)
		{
			itemName = "SpikesDown";
		}
		
		// LEFT SPIKES
		if (itemType == ItemType.SpikesLeft ||
		    itemType == ItemType.SpikesSnowLeft ||
		    itemType == ItemType.SpikesCaveLeft ||
		    itemType == ItemType.SpikesCakeTownLeft ||
		    itemType == ItemType.SpikesSpaceShipLeft)
		{
			itemName = "SpikesLeft";
		}
		
		// RIGHT SPIKES
		if (itemType == ItemType.SpikesRight ||
		    itemType == ItemType.SpikesSnowRight ||
		    itemType == ItemType.SpikesCaveRight ||
		    itemType == ItemType.SpikesCakeTownRight ||
		    itemType == ItemType.SpikesSpaceShipRight)
		{
			itemName = "SpikesRight";
		}
		
		// BREAKABLE BLOCK
		if (itemType == ItemType.BreakableBlock) itemName = "BreakableBlock";

		// BOOSTERS
		if (itemType == ItemType.BoosterTopLeft) itemName = "BoosterTopLeft";
		if (itemType == ItemType.BoosterTopRight) itemName = "BoosterTopRight";
		if (itemType == ItemType.BoosterBottomLeft) itemName = "BoosterBottomLeft";
		if (itemType == ItemType.BoosterBottomRight) itemName = "BoosterBottomRight";
		
		// GINGERBREAD CONCRETE
		if (itemType == ItemType.GingerbreadConcrete) itemName = "GingerbreadConcrete";
		
		// TRACTOR BEAMS
		if (itemType == ItemType.TractorBeamUp) itemName = "TractorBeamUp";
		if (itemType == ItemType.TractorBeamDown) itemName = "TractorBeamDown";
		if (itemType == ItemType.TractorBeamLeft) itemName = "TractorBeamLeft";
		if (itemType == ItemType.TractorBeamRight) itemName = "TractorBeamRight";

		// MINE
		if (itemType == ItemType.Mine) itemName = "Mine";
		
		// TORCH
		if (itemType == ItemType.Torch) itemName = "Torch";
		
		// WOOD
		if (itemType == ItemType.Wood) itemName = "Wood";

		// CAKE
		if (itemType == ItemType.Cake) itemName = "Cake";
		
		// ROTATOR BLOCK
		if (itemType == ItemType.RotatorBlockCW) itemName = "RotatorBlockCW";
		if (itemType == ItemType.RotatorBlockCCW) itemName = "RotatorBlockCCW";

		// SPIKE CONVERTERS
		if (itemType == ItemType.ChangeSpikesUpDown) itemName = "ChangeSpikesUpDown";
		if (itemType == ItemType.ChangeSpikesLeftRight) itemName = "ChangeSpikesLeftRight";
		
		return itemName;
	}

	public int width { get { return _width; } }
	public	int height { get { return _height; } }
	public int scale { get { return _scale; } }
	
	public	List<ItemData> itemData { get { return _itemData; } }
	
	public bool abortBuilding { set { _abortBuilding = value; } }

	/// <summary>
	/// Clamped to at least 0.1, so every item then exceeds the counter and gets its own frame.
	/// </summary>
	public float loadSpeed { set { _loadSpeed = Mathf.Max(0.1f, value); } }

	/// <summary>
	/// Returns each live object to the pool under "Items/" plus its object name, which build set to
	/// the type name so the key matches the one it was fetched with. Records are left untouched, so
	/// a later build can recreate the objects.
	/// </summary>
	private void destroy()
	{
		foreach (Item item in _items)
		{
			if (item != null && item.gameObject != null)
			{
				item.StopItem();
				ObjectPool.PutResource("Items/" + item.gameObject.name, item.gameObject);
			}
		}

		_items.Clear();
		_gravBalls.Clear();
	}
	
	private void OnDestroy()
	{
		destroy();
	}

	public void Destroy()
	{
		destroy();
	}

	/// <summary>
	/// Shrinking does not shift records; any record outside the new bounds is removed. The level
	/// parameter shadows the field.
	/// </summary>
	public void SetDimensions(int width, int height, int scale = 1, Level level = null)
	{
		_width = width;
		_height = height;
		_scale = scale;
		
		// remove items which are out of the new bounds
		List<ItemData> itemDataToDelete = new List<ItemData>();
		
		// Out-of-range records are collected first so the list is not changed while it is being
		// walked.
		for (int i = 0; i < _itemData.Count; i++)
		{
			if (_itemData[i].x >= _width || _itemData[i].y >= _height || _itemData[i].x < 0 || _itemData[i].y < 0)
			{
				itemDataToDelete.Add(_itemData[i]);
			}
		}
		
		for (int i = 0; i < itemDataToDelete.Count; i++)
		{
			// RemoveItem starts a coroutine, which Unity allows only on an active object, and it
			// also removes the placed object; otherwise only the record is dropped.
			if (level != null && gameObject.activeInHierarchy)
			{
				// delete from grid, and rebuild
				RemoveItem(level, itemDataToDelete[i].x, itemDataToDelete[i].y);
			}
			else
			{
				// no need to visually remove items, because level isn't loaded
				_itemData.Remove(itemDataToDelete[i]);
			}
		}
	}

	public void MoveDown()
	{
		Translate(0, -1);
	}
	
	public void MoveUp()
	{
		Translate(0, 1);
	}
	
	public void MoveLeft()
	{
		Translate(-1, 0);
	}
	
	public void MoveRight()
	{
		Translate(1, 0);
	}

	/// <summary>
	/// Moves every record and wraps it around the grid edges: with width 10, x 9 moved by +1
	/// becomes 0, and x 0 moved by -1 becomes 9. Each axis wraps by one width or height only, so a
	/// shift larger than the grid leaves records out of range.
	/// </summary>
	public void Translate(int translateX, int translateY, bool buildImmidate = false)
	{
		// move item data
		for (int i = 0; i < _itemData.Count; i++)
		{
			_itemData[i].x += translateX;
			_itemData[i].y += translateY;
			
			if (_itemData[i].x > _width - 1) _itemData[i].x -= _width;
			if (_itemData[i].x < 0) _itemData[i].x += _width;
			
			if (_itemData[i].y > _height - 1) _itemData[i].y -= _height;
			if (_itemData[i].y < 0) _itemData[i].y += _height;
		}
		
		// build immidately
		if (buildImmidate)
		{
			// Items share their record objects, so they already read the new coordinates; without
			// this flag the objects stay where they were until the next build.
			foreach (Item	item in _items)
			{
				item.transform.localPosition = new Vector3(item.itemData.x + 0.5f, item.itemData.y + 0.5f, 0);
			}
		}
	}

	public List<Item> GetItems(ItemsGenerator.ItemType itemType)
	{
		return items.FindAll(delegate(Item item) { return item.itemData.itemType == itemType; });
	}
	
	/// <summary>
	/// Returns the first built item on that cell, or null when none is there.
	/// </summary>
	public Item GetItemAtPosition(int x, int y)
	{
		return items.Find(delegate(Item item) { return item.itemData.x == x && item.itemData.y == y; });
	}
	
	/// <summary>
	/// Clears all previous children and builds without yielding, so the coroutine runs to
	/// completion within this call.
	/// </summary>
	public void Build(Level level)
	{
		StartCoroutine(build(level, true));
	}

	/// <summary>
	/// Runs on the given behaviour, keeps existing children, waits 0.1 seconds and then spreads
	/// item creation over frames according to _loadSpeed.
	/// </summary>
	public void Initialize(Level level, MonoBehaviour monoBehaviour)
	{
		monoBehaviour.StartCoroutine(build(level, false, true));
	}
	
	public void ResetItems()
	{
		foreach(Item item in items)
		{
			item.Reset();
		}
	}

	/// <summary>
	/// destroyPrevious clears every child; itemDataToRebuild limits removal and creation to the
	/// objects of that one record; removeItem removes without creating anything.
	/// </summary>
	private	IEnumerator build(Level level, bool destroyPrevious, bool useYield = false, ItemData itemDataToRebuild = null, bool removeItem = false)
	{
		_hatsManager = ObjectPool.hatsManager;

		if (useYield)
		{
			// give a chance for clean to execute first
			yield return new	WaitForSeconds(0.1f);
		}
		
		float	counter = 0;
		
		List<Item>	itemsToRemove = new List<Item>();
		List<GravBall> gravBallsToRemove = new List<GravBall>();

		// Children are copied into a list first so the transform is not iterated while objects are
		// removed from it.
		if(destroyPrevious)
		{
			// destroy previous
			List<GameObject>	children = new List<GameObject>();
			foreach (Transform child in transform)
			{
				children.Add(child.gameObject);
			}
			
			// destroy all children
			foreach (GameObject child in children)
			{
				if (child.GetComponent<Item>() != null)
				{
					itemsToRemove.Add(child.GetComponent<Item>());
					child.GetComponent<Item>().StopItem();
				}

				if (child.GetComponent<GravBall>() != null)
				{
					gravBallsToRemove.Add(child.GetComponent<GravBall>());
				}
			}
		}
		else if (itemDataToRebuild != null)
		{
			// find items to rebuild
			itemsToRemove = _items.FindAll(delegate(Item item) { return item.itemData == itemDataToRebuild; });
			// Matches by reference to the record, not by position, so the record must still be in
			// the list when this runs.
			gravBallsToRemove = _gravBalls.FindAll(delegate(GravBall gravBall) { return gravBall.itemData == itemDataToRebuild; });
		}

		PlatformTools.removeObjects<Item>(itemsToRemove, _items, destroyPrevious, "Items");
		PlatformTools.removeObjects<GravBall>(gravBallsToRemove, _gravBalls, destroyPrevious, "Items");

		// debug stuff
		if (Debug.isDebugBuild)
		{
			if (Application.isPlaying)
			{
				List<GameObject>	children = new List<GameObject>();
				foreach (Transform child in transform)
				{
					children.Add(child.gameObject);
				}
				
				if (children.Count > 0)
				{
					string errorString = "Items Generator was not emptied!\n";
					errorString += "(in " + level.sceneName + ")";
					Debug.LogError(errorString);
				}
			}

			// check items zLayer
			ZLayer itemsZLayer = gameObject.GetComponent<ZLayer>();
			
			if (itemsZLayer == null)
			{
				Debug.LogError("Missing items ZLayer in " + level.sceneName);
			}
			else
			if (itemsZLayer.zLayerGroupName != "Items")
			{
				Debug.LogError("Wrong items ZLayer set in " + level.sceneName);
			}
		}
		
		// check if this level has a hat
		for (int i = 0; i < _itemData.Count; i++)
		{
			if (_itemData[i].itemType == ItemType.Hat)
			{
				_hasHat = true;
			}
		}
		
		// Logs an error whenever the records and HatsManager disagree on whether this scene has a
		// hat.
		if (_hatsManager.HasHat(level.sceneName) != _hasHat)
		{
			if (_hasHat)
			{
				Debug.LogError("Hat in level " + level.sceneName + ", but according to HatsManager, this level has no hat!");
			}
			else
			{
				Debug.LogError("No hat in level " + level.sceneName + ", but according to HatsManager, this level should have a hat!");

			}
		}
		
		for (int i = 0; i < _itemData.Count;	i++)
		{
			if (_abortBuilding) break;

			// don't build if only rebuilding one block
			// and we located the block to rebuild
			bool skipThis = false;

			// && binds tighter than ||, so this skips every record when removeItem is set, and
			// otherwise skips every record except the one being rebuilt.
			if (itemDataToRebuild != null && _itemData[i] != itemDataToRebuild || removeItem)
			{
				skipThis = true;
			}

			if (!skipThis)
			{
				// build object
				Item	item = ObjectPool.GetResource("Items/" + _itemData[i].itemType.ToString()).GetComponent<Item>();

				item.itemsGenerator = this;
				item.itemData = _itemData[i];
				
				item.gameObject.name = _itemData[i].itemType.ToString();
				
				item.transform.parent = transform;
				// The 0.5 offsets centre the object in its cell: cell (3, 2) goes to (3.5, 2.5).
				item.transform.localPosition = new	Vector3(_itemData[i].x + 0.5f, _itemData[i].y + 0.5f, 0);
				
				// Keeps the prefab's z scale.
				item.transform.localScale = new Vector3(1.0f * _scale, 1.0f * _scale, item.transform.localScale.z);
				
				// add to list of items
				item.Reset();
				_items.Add(item);

				if (_itemData[i].itemType == ItemType.GravBall)
				{
					_gravBalls.Add(item.GetComponent<GravBall>());
				}
				
				if (useYield)
				{
					counter++;
					
					if (counter > _loadSpeed) {
						
						counter = 0;
						
						yield return null;
						
					}	
				}
			}
		}
		
		// Raised only when someone has subscribed.
		if (onBuildComplete != null)
		{
			if (useYield)
			{
				yield return new	WaitForSeconds(0.25f);
			}
			
			onBuildComplete(this);
		}
		
		yield break;
	}

	/// <summary>
	/// Coordinates outside the grid are ignored. An existing record on the cell keeps its identity
	/// and only changes type, so the single-record rebuild can still find and replace its object;
	/// buildNow rebuilds just this record, synchronously.
	/// </summary>
	public void AddItem(Level level, int x, int y, ItemType itemType, bool buildNow = false)
	{
		// add bounds check :P
		if (x < 0 || y < 0 || x >= _width || y >= _height) return;
	
		// find existing item
		ItemData itemData = _itemData.Find(delegate(ItemData i) { return i.x == x && i.y == y; });
		
		if (itemData != null)
		{
			// change item type
			itemData.itemType = itemType;
		}
		else
		{
			// add new item data
			itemData = new ItemData(x, y, itemType);
			_itemData.Add(itemData);
		}

		if (buildNow)
		{
			// rebuild this block
			StartCoroutine(build(level, false, false, itemData));
		}
	}
	
	/// <summary>
	/// The removal build runs without yielding, so it finishes inside StartCoroutine while the
	/// record is still listed, which its reference match needs. When no record exists, Remove is
	/// given null and changes nothing.
	/// </summary>
	public void RemoveItem(Level level, int x, int y)
	{
		// remove existing item
		ItemData itemData = _itemData.Find(delegate(ItemData i) { return i.x == x && i.y == y; });

		if (itemData != null)
		{
			// rebuild this block
			StartCoroutine(build(level, false, false, itemData, true));
		}
		
		// do this last
		_itemData.Remove(itemData);
	}
}
