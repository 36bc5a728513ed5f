using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A per-user achievement earned by finishing all its required levels in one run under the rule of
/// the subclass. A run begins with each new attempt at the first required level; every attempt at a
/// required level since then counts, and is kept for the session only.
/// </summary>
public abstract class UserAchievement
{
	/// <summary>
	/// What one attempt at a level records. The times stay below zero until a hero spawns.
	/// </summary>
	public class LevelAchievementData
	{
		public float playedTime = -1f;
		public float dancedTime = -1f;
		public int livesUsed = 0;
		public bool isCompleted = false;
		public float cakeProgress = 0f;
	}

	/// <summary>
	/// An attempt of the current run: the level's live data (which tells attempts apart), a copy taken
	/// at the last update, since the level keeps counting time after it is finished, and whether the
	/// player wore a required hat at every update.
	/// </summary>
	private class Attempt
	{
		public LevelAchievementData source;
		public LevelAchievementData data = new LevelAchievementData();
		public bool withRequiredHat = true;
	}

	/// <summary>
	/// The ten levels of world 10, which the run achievements require.
	/// </summary>
	protected static readonly string[] WORLD10_LEVELS = new string[]
	{
		"10-010-World10Level1",
		"10-020-World10Level2",
		"10-030-World10Level3",
		"10-040-World10Level4",
		"10-050-World10Level5",
		"10-060-World10Level6",
		"10-070-World10Level7",
		"10-080-World10Level8",
		"10-090-World10Level9",
		"10-100-World10Level10"
	};

	protected string _name;
	protected string _steamName;
	protected List<string> _requiredLevels;
	protected List<int> _requiredHats;

	/// <summary>
	/// Set by calculateTotalProgress: 0 to 1, where 1 unlocks the achievement.
	/// </summary>
	protected float _totalProgress;

	/// <summary>
	/// The player whose update is being worked out.
	/// </summary>
	protected Player _player;

	private Dictionary<string, List<Attempt>> _run;

	public UserAchievement()
	{
		_name = string.Empty;
		_steamName = string.Empty;
		_requiredLevels = new List<string>();
		_requiredHats = new List<int>();
		_run = new Dictionary<string, List<Attempt>>();
	}

	/// <summary>
	/// Records the attempt at a required level, works out the progress of the run and reports it;
	/// the event manager unlocks the Steam achievement once the progress reaches 1. Other levels
	/// are ignored.
	/// </summary>
	public void LevelUpdate(Player player, Hero hero, string levelName, LevelAchievementData data)
	{
		if (data == null || player == null || !_requiredLevels.Contains(levelName))
		{
			return;
		}

		_player = player;

		recordAttempt(levelName, data, wearsRequiredHat(player));

		float completedLevels = 0;
		bool withRequiredHat = true;

		for (int i = 0; i < _requiredLevels.Count; i++)
		{
			if (levelCompleted(_requiredLevels[i]))
			{
				completedLevels++;
			}
		}

		foreach (Attempt attempt in attempts())
		{
			withRequiredHat &= attempt.withRequiredHat;
		}

		_totalProgress = 0;

		if (withRequiredHat)
		{
			calculateTotalProgress(completedLevels);
		}

		ObjectPool.eventManager.SendAchievementStatus(player, _name, _steamName, totalPlayedTime(), Mathf.Clamp01(_totalProgress));

		_player = null;
	}

	/// <summary>
	/// By default the share of required levels finished in the run.
	/// </summary>
	protected virtual void calculateTotalProgress(float completedLevels)
	{
		_totalProgress = completedLevels / _requiredLevels.Count;
	}

	/// <summary>
	/// The share of required levels finished, as long as the lives used across the run stay within
	/// the threshold; else 0.
	/// </summary>
	protected void calculateTotalProgressLivesUsed(float completedLevels, int livesThreshold)
	{
		int livesUsed = 0;

		foreach (Attempt attempt in attempts())
		{
			livesUsed += attempt.data.livesUsed;
		}

		_totalProgress = (livesUsed <= livesThreshold) ? completedLevels / _requiredLevels.Count : 0;
	}

	/// <summary>
	/// The share of required levels finished, as long as the time played across the run stays within
	/// the limit (seconds); else 0.
	/// </summary>
	protected void calculateTotalProgressPlayedTime(float completedLevels, float timeLimit)
	{
		_totalProgress = (totalPlayedTime() <= timeLimit) ? completedLevels / _requiredLevels.Count : 0;
	}

	/// <summary>
	/// The share of required levels finished, as long as at least the given share of the time played
	/// across the run was danced; else 0.
	/// </summary>
	protected void calculateTotalProgressDancedTime(float completedLevels, float dancedShare)
	{
		float dancedTime = 0;

		foreach (Attempt attempt in attempts())
		{
			if (attempt.data.dancedTime > 0)
			{
				dancedTime += attempt.data.dancedTime;
			}
		}

		_totalProgress = (dancedTime >= dancedShare * totalPlayedTime()) ? completedLevels / _requiredLevels.Count : 0;
	}

	/// <summary>
	/// The share of required levels finished with at least the given share of their cakes eaten in
	/// a finishing attempt.
	/// </summary>
	protected void calculateTotalProgressCakeProgress(float completedLevels, float cakeThreshold)
	{
		float cakeLevels = 0;

		for (int i = 0; i < _requiredLevels.Count; i++)
		{
			List<Attempt> levelAttempts;
			if (_run.TryGetValue(_requiredLevels[i], out levelAttempts))
			{
				if (levelAttempts.Exists(attempt => attempt.data.isCompleted && attempt.data.cakeProgress >= cakeThreshold))
				{
					cakeLevels++;
				}
			}
		}

		_totalProgress = cakeLevels / _requiredLevels.Count;
	}

	/// <summary>
	/// Whether some attempt at the level in this run finished it.
	/// </summary>
	protected bool levelCompleted(string levelName)
	{
		List<Attempt> levelAttempts;
		return _run.TryGetValue(levelName, out levelAttempts) && levelAttempts.Exists(attempt => attempt.data.isCompleted);
	}

	/// <summary>
	/// The time played across the run, in seconds.
	/// </summary>
	protected float totalPlayedTime()
	{
		float playedTime = 0;

		foreach (Attempt attempt in attempts())
		{
			if (attempt.data.playedTime > 0)
			{
				playedTime += attempt.data.playedTime;
			}
		}

		return playedTime;
	}

	/// <summary>
	/// With no required hats any hat will do; else the player must wear one of them and own it.
	/// </summary>
	private bool wearsRequiredHat(Player player)
	{
		if (_requiredHats.Count == 0)
		{
			return true;
		}

		return _requiredHats.Contains(player.currentHat) && player.user != null && player.user.progress.HatCollected(player.currentHat);
	}

	/// <summary>
	/// A level's data object lives as long as one attempt at it, so a new object is a new attempt;
	/// a new attempt at the first required level starts a new run.
	/// </summary>
	private void recordAttempt(string levelName, LevelAchievementData data, bool withRequiredHat)
	{
		List<Attempt> levelAttempts;
		if (!_run.TryGetValue(levelName, out levelAttempts))
		{
			levelAttempts = new List<Attempt>();
			_run.Add(levelName, levelAttempts);
		}

		Attempt attempt = levelAttempts.Find(a => a.source == data);

		if (attempt == null)
		{
			if (levelName == _requiredLevels[0])
			{
				_run.Clear();
				levelAttempts = new List<Attempt>();
				_run.Add(levelName, levelAttempts);
			}

			attempt = new Attempt();
			attempt.source = data;
			levelAttempts.Add(attempt);
		}

		attempt.data.playedTime = data.playedTime;
		attempt.data.dancedTime = data.dancedTime;
		attempt.data.livesUsed = data.livesUsed;
		attempt.data.isCompleted = data.isCompleted;
		attempt.data.cakeProgress = data.cakeProgress;
		attempt.withRequiredHat &= withRequiredHat;
	}

	private IEnumerable<Attempt> attempts()
	{
		foreach (List<Attempt> levelAttempts in _run.Values)
		{
			foreach (Attempt attempt in levelAttempts)
			{
				yield return attempt;
			}
		}
	}
}
