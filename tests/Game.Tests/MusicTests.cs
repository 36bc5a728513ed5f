using UnityEngine;
using Xunit;

/// <summary>
/// The level music on the music manager's two channels, the pause, the volume settings and
/// the sound effects (the music and the effects play through AudioSources on the boot object).
/// </summary>
public class MusicTests : GameTest
{
	private const string WORLD10_LEVEL1 = "10-010-World10Level1";

	[Fact]
	public void LevelMusicStartsUnlessKeptAndCrossFadesFromTheLastTheme()
	{
		startHub();
		AudioSource theme = source(GameHost.currentLevel.GetComponent<HubLevel>().slowMainTheme);
		Assert.Equal(1f, theme.volume);

		// Kept: the first level of world 10 leaves the hub's theme playing, once.
		ObjectPool.carryOverLevelData.SetParameter(CarryOverLevelData.DO_NOT_RESET_MUSIC, true);
		Level level = goTo(WORLD10_LEVEL1);
		Assert.Null(source(level.musicClip));
		Assert.True(theme.isPlaying);
		Assert.Equal(1f, theme.volume);
		Assert.False(ObjectPool.carryOverLevelData.ContainsParameter(CarryOverLevelData.DO_NOT_RESET_MUSIC));

		// The next level's theme comes in over 3 s while the hub's goes out over 5 s.
		level = goTo(GameHost.STORY_LEVELS[9]);
		float start = Time.unscaledTime;
		AudioSource music = source(level.musicClip);
		Assert.True(music.isPlaying);
		Assert.Equal(0.3f, music.volume, 0.02f);
		Assert.True(EngineHost.RunUntil(() => Time.unscaledTime - start >= 1.5f, 120));
		Assert.Equal(0.65f, music.volume, 0.02f);
		Assert.Equal(0.7f, theme.volume, 0.02f);
		Assert.True(EngineHost.RunUntil(() => Time.unscaledTime - start >= 3.1f, 120));
		Assert.Equal(1f, music.volume);
		Assert.True(EngineHost.RunUntil(() => Time.unscaledTime - start >= 5.1f, 180));
		Assert.Equal(0f, theme.volume);
	}

	[Fact]
	public void PauseFadesTheMusicAndHoldsALoopingEffect()
	{
		Level level = startWorld10();
		AudioSource music = source(level.musicClip);
		Assert.Equal(1f, music.volume);

		EngineHost.SetKey(KeyCode.RightControl, true);
		EngineHost.RunFrames(5);
		AudioSource beam = source(level.heroes[0].GetComponentInChildren<HeroBeamAnimator>().beamSound);
		Assert.True(beam.isPlaying);
		Assert.True(beam.loop);

		GameHost.Tap(KeyCode.Backspace);
		Assert.True(GameHost.pauseManager.isPaused());
		EngineHost.RunSeconds(0.5f);
		Assert.Equal(0f, music.volume);
		Assert.True(music.isPlaying);
		Assert.False(beam.isPlaying);
		EngineHost.RunSeconds(1f);
		Assert.False(beam.isPlaying);

		GameHost.Tap(KeyCode.Backspace);
		Assert.True(EngineHost.RunUntil(() => !GameHost.pauseManager.isPaused(), 120));
		EngineHost.RunSeconds(0.5f);
		Assert.Equal(1f, music.volume);
		Assert.True(beam.isPlaying);

		EngineHost.SetKey(KeyCode.RightControl, false);
		EngineHost.RunFrames(5);
		Assert.False(beam.isPlaying);
	}

	[Fact]
	public void VolumeSettingsApplyToTheMusicAndTheEffects()
	{
		PlayerPrefs.SetFloat("musicVolume", 0.5f);
		PlayerPrefs.SetFloat("soundVolume", 0.25f);
		PlayerPrefs.Save();
		Level level = startWorld10();
		AudioSource music = source(level.musicClip);
		Assert.Equal(0.5f, music.volume);
		EngineHost.SetKey(KeyCode.RightControl, true);
		EngineHost.RunFrames(5);
		AudioSource beam = source(level.heroes[0].GetComponentInChildren<HeroBeamAnimator>().beamSound);
		Assert.Equal(0.25f, beam.volume);

		ObjectPool.musicManager.volume = 0.8f;
		ObjectPool.soundManager.volume = 1f;
		EngineHost.RunFrame();
		Assert.Equal(0.8f, music.volume, 3);
		Assert.Equal(1f, beam.volume);
		EngineHost.Reset();
		Assert.Equal(0.8f, PlayerPrefs.GetFloat("musicVolume", 0f), 3);
		Assert.Equal(1f, PlayerPrefs.GetFloat("soundVolume", 0f));
	}

	[Fact]
	public void RainbowMusicLocksOutTheLevelMusicUntilTheHubUnlocksIt()
	{
		startHub();
		MusicManager musicManager = ObjectPool.musicManager;
		musicManager.PlayRainbowMusic();
		AudioSource rainbow = source(musicManager.rainbowMusic);
		Assert.True(rainbow.isPlaying);

		Level level = goTo(WORLD10_LEVEL1);
		EngineHost.RunSeconds(1f);
		Assert.Equal(1f, rainbow.volume);
		Assert.Null(source(level.musicClip));

		goTo(GameHost.HUB_LEVEL);
		EngineHost.RunSeconds(1f);
		Assert.Equal(0f, rainbow.volume);
		Assert.Equal(1f, source(GameHost.currentLevel.GetComponent<HubLevel>().slowMainTheme).volume);
	}

	[Fact]
	public void ClawPlaysARandomLoopingClipOtherThanTheLastAndStopsIt()
	{
		startWorld10();
		AudioClip[] clips = new AudioClip[] { AudioClip.Create("Claw1", 4410, 1, 44100, false), AudioClip.Create("Claw2", 4410, 1, 44100, false) };
		AudioClip last = null;
		for (int i = 0; i < 4; i++) {
			ConsistantClaw claw = new GameObject("Claw").AddComponent<ConsistantClaw>();
			claw.randomClips = clips;
			claw.particleSystems = new ParticleSystem[0];
			EngineHost.RunSeconds(1.1f);
			AudioSource playing = null;
			foreach (AudioClip clip in clips) {
				AudioSource clipSource = source(clip);
				if (clipSource != null && clipSource.isPlaying) playing = clipSource;
			}
			Assert.NotNull(playing);
			Assert.True(playing.loop);
			Assert.NotSame(last, playing.clip);
			last = playing.clip;
			claw.Stop();
			Assert.False(playing.isPlaying);
			Object.Destroy(claw.gameObject);
		}
	}

	/// <summary>
	/// Boots into the first level of world 10 (the test order's only level) and lets its theme
	/// fade in while a player joins on the arrows half of the keyboard (Right Ctrl fires,
	/// Backspace is the menu key).
	/// </summary>
	private static Level startWorld10()
	{
		GameHost.Boot(LevelOrderManager.LevelOrder.TestScene, Play.LEVEL);
		Assert.True(GameHost.RunUntilLevelStarted());
		Assert.True(GameHost.JoinWithKeyboard(KeyCode.Return));
		Assert.True(EngineHost.RunUntil(() => GameHost.currentLevel.heroes.Count > 0 && GameHost.currentLevel.heroes[0].gameObject.activeSelf, 180));
		EngineHost.RunSeconds(3f);
		return GameHost.currentLevel;
	}

	/// <summary>
	/// Boots into the hub (outside the first house) with a player for whom every level is open.
	/// </summary>
	private static void startHub()
	{
		GameHost.Boot(LevelOrderManager.LevelOrder.Story, GameHost.HUB_LEVEL);
		Assert.True(GameHost.RunUntilLevelStarted());
		Assert.True(GameHost.JoinWithKeyboard(KeyCode.Return));
		Player player = GameHost.playerManager.joinedPlayers[0];
		player.user.progress.UnlockAllLevelsAndHats(player);
		// The hub's scene starts (and plays its theme) once the sign-in is over.
		EngineHost.RunSeconds(1f);
	}

	/// <summary>
	/// The level of that name through the scene manager, once the current level's fade-in is over.
	/// </summary>
	private static Level goTo(string sceneName)
	{
		EngineHost.RunSeconds(0.5f);
		Level previous = GameHost.currentLevel;
		int index = GameHost.sceneManager.GetLevelIndexesByName(sceneName)[0];
		GameHost.sceneManager.TransitionToLevel(index, SceneManager.TransitionEffect.FadeToBlack);
		Assert.True(GameHost.RunUntilLevelStarted(previous));
		return GameHost.currentLevel;
	}
}
