using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Holds one OrderedLevel per LevelOrder; every lookup indexes orderedLevels by the enum's integer
/// value, so the list must have at least as many entries as LevelOrder has values, in enum order.
/// </summary>
[Serializable]
[RequireComponent(typeof(SceneManager))]
public class LevelOrderManager : MonoBehaviour
{
	public enum LevelProgress
	{
		Forward,
		Backwards
	}

	public enum LevelOrder
	{
		Story,
		TestScene,
		Demo
	}

	public const string LEVEL_NAME_NONE = "<None>";

	[Serializable]
	public class OrderedLevel
	{
		/// <summary>
		/// Sentinel indexes for the hub, user level and user level creator sit above any real
		/// position in levels, so GetNameByIndex can tell them apart from list positions. A list of
		/// 1024 or more names would collide with them.
		/// </summary>
		[NonSerialized] [HideInInspector] public int hubLevelIndex = 1024;
		[NonSerialized] [HideInInspector] public int userLevelIndex = 1025;
		[NonSerialized] [HideInInspector] public int userLevelCreatorIndex = 1026;
	
		[SerializeField] public LevelOrderManager.LevelOrder levelOrder;
		[SerializeField] public string hubLevel;
		[SerializeField] public string userLevel;
		[SerializeField] public string userLevelCreator;
		[SerializeField] public List<string> levels = new List<string>();

		// current index of the level that is being loaded
		private int _currentIndex = -1;

		public int currentIndex
		{ 
			get{ return _currentIndex; }
			set{ _currentIndex = value; }
		}

		
		// return a clone of this 
		public OrderedLevel Clone()
		{
			// Copies only the order, hub name and level list; the sentinel indexes take their
			// defaults, while userLevel, userLevelCreator and currentIndex are not carried over.
			OrderedLevel newOrder = new OrderedLevel();

			newOrder.levelOrder = levelOrder;
			newOrder.hubLevel = hubLevel;
			// A new list, so later edits to the clone's levels leave this one untouched.
			newOrder.levels = new List<string>(levels);

			return newOrder;
		}

		/// <summary>
		/// Takes only the hub name and a copy of the level list; levelOrder and the user level
		/// names keep their current values.
		/// </summary>
		public void CopyFrom(OrderedLevel from)
		{
			hubLevel = from.hubLevel;
			levels = new List<string>(from.levels);
		}
	}

	[SerializeField] private LevelProgress _levelProgress = LevelProgress.Forward;
	[SerializeField] private LevelOrder _levelOrder = LevelOrder.Story;

	[SerializeField] public List<OrderedLevel> orderedLevels = new List<OrderedLevel>();

	public LevelProgress levelProgress
	{
		get{ return _levelProgress; }
		set{ _levelProgress = value;}
	}

	public LevelOrder levelOrder
	{
		get{ return _levelOrder; }
		set{ _levelOrder = value; }
	}

	
	public int GetFirstIndex()
	{
		return 0;
	}

	public int GetLastIndex()
	{
		// With an empty level list this returns -1, so every index counts as out of range in
		// GetNextIndex.
		return orderedLevels[(int)_levelOrder].levels.Count-1;
	}

	public void SetCurrentIndex( int index )
	{
		orderedLevels[(int)_levelOrder].currentIndex = index;
	}

	public int GetCurrentIndex()
	{
		return orderedLevels[(int)_levelOrder].currentIndex;
	}

	public string GetHubLevelName()
	{
		return orderedLevels[(int)_levelOrder].hubLevel;
	}
   
	public int GetHubLevelIndex()
	{
		return orderedLevels[(int)_levelOrder].hubLevelIndex;
	}

	public string GetUserLevelName()
	{
		return orderedLevels[(int)_levelOrder].userLevel;
	}

	public int GetUserLevelIndex()
	{
		return orderedLevels[(int)_levelOrder].userLevelIndex;
	}

	public string GetUserLevelCreatorName()
	{
		return orderedLevels[(int)_levelOrder].userLevelCreator;
	}

	public int GetUserLevelCreatorIndex()
	{
		return orderedLevels[(int)_levelOrder].userLevelCreatorIndex;
	}
	
	// Returns the next level's index given the currentIndex and a delta
	// Works with some edge cases (returns to hub level when appropriate)
	public int GetNextIndex(int currentIndex, int delta)
	{
		// Example: with 5 levels, current 4 and delta 1 gives 5, past the last index, so the hub
		// index 1024 is returned if a hub name is set, else 0. Current 0 and delta -1 gives -1, so
		// the hub or the last index 4 comes back.
		int nextIndex = currentIndex + delta;
		// if the next level would be out of range and there's a hub level defined, return the hub level
		if (nextIndex < GetFirstIndex() || nextIndex > GetLastIndex())
		{
			 // if there is a hub level, return it
			if (GetHubLevelName() != LEVEL_NAME_NONE)
				return GetHubLevelIndex();
			
			// else, if we're going forwards, return the first level; if not, return the last
			if (delta > 0)
				return GetFirstIndex();
			else
				return GetLastIndex();
		}
		else
		{
			// otherwise return whatever level index that was
			return nextIndex;
		}
	}

	// Returns the next level's index, accounting for the hub level edge case		
	public int GetNextIndex(int currentIndex)
	{
		return GetNextIndex(currentIndex, 1);
	}	

	// Convenience function that returns the next level's index given the current level order and index
	public int GetNextIndex()
	{
		// When currentIndex is still its initial -1, the next index is 0, the first level.
		return GetNextIndex(orderedLevels[(int)_levelOrder].currentIndex);
	}

	public int GetPreviousIndex(int currentIndex)
	{
		return GetNextIndex(currentIndex, -1);
	}

	// Convenience function that returns the previous level's index given the current level order and index
	public int GetPreviousIndex()
	{
		// When currentIndex is still its initial -1, -2 is out of range, so this yields the hub or
		// the last level.
		return GetPreviousIndex(orderedLevels[(int)_levelOrder].currentIndex);
	}

	// Returns the level's name given an index and level order
	public string GetNameByIndex(int levelIndex, LevelOrderManager.LevelOrder levelOrder)
	{
		// Record levels that are references to saved data
		if (levelIndex == orderedLevels[(int)levelOrder].hubLevelIndex)
		{
			return orderedLevels[(int)levelOrder].hubLevel;
		}
		else if (levelIndex == orderedLevels[(int)levelOrder].userLevelIndex)
		{
			return orderedLevels[(int)levelOrder].userLevel;
		}
		else if (levelIndex == orderedLevels[(int)levelOrder].userLevelCreatorIndex)
		{
			return orderedLevels[(int)levelOrder].userLevelCreator;
		}
		else if (levelIndex >= GetFirstIndex() && levelIndex <= orderedLevels[(int)levelOrder].levels.Count-1)
		{
			return orderedLevels[(int)levelOrder].levels[levelIndex];
		}
		else
		{
			// if we are asking for a level that is not in the order list, we're hosed, so return the special level name to denote that
			return LEVEL_NAME_NONE;
		}
	}
   
	// Convenience function that returns the level's name given an index and the current level order
	public string GetNameByIndex(int levelIndex)
	{
		return GetNameByIndex(levelIndex, _levelOrder);
	}

	/// <summary>
	/// A name that matches the hub, user level or creator adds only the first match among those
	/// three, checked in that order; entries in levels are always searched, so one name can give
	/// several indexes.
	/// </summary>
	public int[] GetIndexesByName(string levelName, LevelOrderManager.LevelOrder levelOrder)
	{
		List<int> indexes = new List<int>();

		// Include levels that are references to saved data
		if (levelName == orderedLevels[(int)levelOrder].hubLevel)
		{
			indexes.Add(orderedLevels[(int)levelOrder].hubLevelIndex);
		}
		else if (levelName == orderedLevels[(int)levelOrder].userLevel)
		{
			indexes.Add(orderedLevels[(int)levelOrder].userLevelIndex);
		}
		else if (levelName == orderedLevels[(int)levelOrder].userLevelCreator)
		{
			indexes.Add(orderedLevels[(int)levelOrder].userLevelCreatorIndex);
		}

		// Search for matching names
		for (int i=0; i<orderedLevels[(int)levelOrder].levels.Count; i++)
		{
			if (orderedLevels[(int)levelOrder].levels[i] == levelName)
				indexes.Add(i);
		}
		
		return indexes.ToArray();
	}
   
	public int[] GetIndexesByName(string levelName)
	{
		return GetIndexesByName( levelName, _levelOrder );
	}
}
