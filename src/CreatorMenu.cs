/*
 * Holds the level creator's top-level menu items and keeps at most one of them selected and one
 * activated. Awake gathers the items assigned in the inspector into a list, and every later loop
 * follows that list's order. Initialize reskins the tile sub-items for a level's environment.
 * Select picks a top-level item, either directly or through one of its sub-items.
 * ActivateSelectedItem then activates whatever is selected and records it for GetActivatedItem.
 */
using UnityEngine;
using System.Collections.Generic;

public class CreatorMenu : MonoBehaviour {
	public Camera guiCam;
	public Collider2D backgroundCollider;

	public CreatorMenuItem heroItem;
	public CreatorMenuItem exitPortalItem;
	public CreatorMenuItem tileItem;
	public CreatorMenuItem titleItem;
	public CreatorMenuItem itemItem;

	public CreatorMenuItem playItem;
	public CreatorMenuItem saveLevelItem;
	public CreatorMenuItem deleteItem;
	public CreatorMenuItem backItem;

	private CreatorMenuItem _activatedItem = null;
	private List<CreatorMenuItem> _menuItems = new List<CreatorMenuItem>();

	public List<CreatorMenuItem> menuItems {
		get { return _menuItems; }
	}

	/// <summary>
	/// Every field must be assigned, because Select and ActivateSelectedItem call methods on each
	/// entry without null checks.
	/// </summary>
	private void Awake() {
		_menuItems.Add(heroItem);
		_menuItems.Add(exitPortalItem);
		_menuItems.Add(tileItem);
		_menuItems.Add(itemItem);
		_menuItems.Add(titleItem);
		_menuItems.Add(playItem);
		_menuItems.Add(saveLevelItem);
		_menuItems.Add(deleteItem);
		_menuItems.Add(backItem);
	}

	/// <summary>
	/// tileItem needs at least ten sub-items. Indices 0 to 4 get the set 1 shapes and 5 to 9 get
	/// the set 2 shapes. Each sprite name is the environment's enum name followed by a suffix such
	/// as 1_Full.
	/// </summary>
	public void Initialize (LevelData levelData) {
		string environment = levelData.environment.ToString();
		tileItem.subItems[0].sprite.SetSprite(environment + "1_Full");
		tileItem.subItems[1].sprite.SetSprite(environment + "1_TopSlopeUp");
		tileItem.subItems[2].sprite.SetSprite(environment + "1_TopSlopeDown");
		tileItem.subItems[3].sprite.SetSprite(environment + "1_BottomSlopeDown");
		tileItem.subItems[4].sprite.SetSprite(environment + "1_BottomSlopeUp");
		tileItem.subItems[5].sprite.SetSprite(environment + "2_Full");
		tileItem.subItems[6].sprite.SetSprite(environment + "2_TopSlopeUp");
		tileItem.subItems[7].sprite.SetSprite(environment + "2_TopSlopeDown");
		tileItem.subItems[8].sprite.SetSprite(environment + "2_BottomSlopeDown");
		tileItem.subItems[9].sprite.SetSprite(environment + "2_BottomSlopeUp");
	}

	void Start () {
	}

	void Update () {
	}

	/// <summary>
	/// The casts to Object use Unity's equality, so a destroyed item counts as null. A null
	/// argument deselects every item, and a top-level item is selected alone. Any other argument is
	/// treated as a sub-item and selects the item that owns it; if no item owns it, every item is
	/// deselected.
	/// </summary>
	public void Select (CreatorMenuItem selectedMenuItem) {
		if ( (Object) selectedMenuItem == null ) {
			foreach (CreatorMenuItem btn in _menuItems) {
				btn.Deselect();
			}
		}
		else if ( _menuItems.Contains(selectedMenuItem) ) {
			foreach (CreatorMenuItem btn in _menuItems) {
				if ( (Object) btn == (Object) selectedMenuItem )
					btn.Select();
				else
					btn.Deselect();
			}
		}
		else {
			foreach (CreatorMenuItem btn in _menuItems) {
				if ( btn.subItems.Contains(selectedMenuItem) )
					btn.Select();
				else
					btn.Deselect();
			}
		}
	}

	public void Activate(CreatorMenuItem menuItem) {
		Select(menuItem);
		ActivateSelectedItem();
	}

	/// <summary>
	/// If several items are selected, _activatedItem ends as the last one in list order, and every
	/// unselected item is deactivated.
	/// </summary>
	public void ActivateSelectedItem () {
		Debug.Log("activate selected ite!");
		_activatedItem = null;
		foreach (CreatorMenuItem btn in _menuItems) {
			if (btn.isSelected) {
				_activatedItem = btn;
				btn.Activate();
			}
			else {
				btn.Deactivate();
			}
		}
	}

	public CreatorMenuItem GetActivatedItem () {
		return _activatedItem;
	}
}
