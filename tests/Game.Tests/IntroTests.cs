using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The title, the intros and their videos. The movies are art that is not here; a test
/// writes a small movie file where the video player looks for it (the movie stand-in reads its
/// length from the Ogg pages).
/// </summary>
public class IntroTests : GameTest
{
	[Fact]
	public void TitleFadesInAfterTwoSecondsDriftsAndFadesOut()
	{
		GameObject title = new GameObject("Title");
		title.AddComponent<IntroTitle>();
		tk2dSprite sprite = title.GetComponent<tk2dSprite>();
		EngineHost.RunFrame();

		EngineHost.RunSeconds(1.9f);
		Assert.Equal(0f, sprite.color.a);
		Assert.Equal(0f, title.transform.localPosition.x);
		EngineHost.RunSeconds(1.2f);
		Assert.Equal(1f, sprite.color.a, 2);
		Assert.InRange(title.transform.localPosition.x, -0.3f, -0.28f);
		EngineHost.RunSeconds(5.7f);
		Assert.Equal(1f, sprite.color.a, 2);
		EngineHost.RunSeconds(1.3f);
		Assert.Equal(0f, sprite.color.a, 2);
		Assert.Equal(0.4f, title.transform.localPosition.x, 2);
	}

	[Fact]
	public void HubIntroPlaysTheMovieSpawnsTheHeroesAtFrame840AndPausesWithTheGame()
	{
		writeMovie("HubIntro", 20f);
		GameHost.Boot();
		Assert.True(GameHost.RunUntilLevelStarted());
		// The video, its sound and the delayed spawn start on the intro's first Update.
		float start = Time.time;
		Assert.True(GameHost.JoinWithKeyboard());
		Level level = GameHost.currentLevel;
		Assert.Equal(GameHost.STORY_LEVELS[0], level.sceneName);

		VideoPlayer player = Object.FindObjectOfType<VideoPlayer>();
		MovieTexture movie = player.renderer.sharedMaterial.mainTexture as MovieTexture;
		Assert.NotNull(movie);
		Assert.True(movie.isPlaying);
		Assert.True(GameHost.gameManager.isPlayingFullscreenVideo);
		Assert.NotNull(source(level.GetComponent<HubIntro>().videoAudio));

		// The game pause holds the movie; the resume carries on.
		EngineHost.SetFocus(false);
		EngineHost.RunFrames(2);
		EngineHost.SetFocus(true);
		Assert.True(GameHost.pauseManager.isPaused());
		Assert.False(movie.isPlaying);
		GameHost.Tap(KeyCode.Escape);
		Assert.True(EngineHost.RunUntil(() => !GameHost.pauseManager.isPaused(), 120));
		Assert.True(movie.isPlaying);

		TimeBurst timeBurst = level.timeBursts[0];
		Assert.True(EngineHost.RunUntil(() => Time.time - start >= 13.2f, 60 * 20));
		Assert.False(timeBurst.renderer.enabled);
		Assert.True(EngineHost.RunUntil(() => Time.time - start >= 13.4f, 60));
		Assert.True(timeBurst.renderer.enabled);
		Assert.True(EngineHost.RunUntil(() => timeBurst.hero.gameObject.activeSelf, 120));

		// The end of the movie ends the full-screen video.
		Assert.True(EngineHost.RunUntil(() => !GameHost.gameManager.isPlayingFullscreenVideo, 60 * 8));
		Assert.False(movie.isPlaying);
	}

	[Fact]
	public void MenuButtonSkipsTheSmashInVideoAndTheSkipHoldsForTheNextStart()
	{
		writeMovie("SmashIn1", 30f);
		GameHost.Boot(LevelOrderManager.LevelOrder.Story, GameHost.HUB_LEVEL);
		ObjectPool.carryOverLevelData.SetParameter(CarryOverLevelData.HUB_STARTDISK1INTRO, true);
		Assert.True(GameHost.RunUntilLevelStarted());
		Assert.True(GameHost.JoinWithKeyboard());
		HubLevel hub = GameHost.currentLevel.GetComponent<HubLevel>();
		Assert.Equal(HubLevel.StartPosition.InsideHouse1, hub.startPosition);
		Assert.True(GameHost.gameManager.isPlayingFullscreenVideo);
		Hero hero = GameHost.currentLevel.timeBursts[0].hero;
		Assert.False(hero.gameObject.activeSelf);

		// The skip prompt fades in after five seconds.
		SkipVideoIndicator indicator = GameHost.gameGUI.skipVideoIndicator;
		EngineHost.RunSeconds(4.8f);
		Assert.Equal(0f, indicator.color.a);
		EngineHost.RunSeconds(1.5f);
		Assert.Equal(1f, indicator.color.a, 2);

		GameHost.Tap(KeyCode.Escape);
		Assert.False(GameHost.gameManager.isPlayingFullscreenVideo);
		Assert.False(GameHost.gameGUI.pauseMenu.isActive);
		Assert.False(Object.FindObjectOfType<VideoPlayer>().renderer.enabled);
		Assert.True(EngineHost.RunUntil(() => hero.gameObject.activeSelf, 60));
		EngineHost.RunSeconds(1.1f);
		Assert.Equal(0f, indicator.color.a, 2);

		// Back in the house, the skipped video is not played again.
		ObjectPool.carryOverLevelData.SetParameter(CarryOverLevelData.HUB_STARTDISK1INTRO, true);
		Assert.Equal(HubLevel.StartPosition.InsideHouse1, goToHub().startPosition);
		Assert.False(GameHost.gameManager.isPlayingFullscreenVideo);
		Hero again = GameHost.currentLevel.timeBursts[0].hero;
		Assert.True(EngineHost.RunUntil(() => again.gameObject.activeSelf, 60));
		Assert.False(Object.FindObjectOfType<VideoPlayer>().renderer.enabled);
	}

	[Fact]
	public void TheStartKeysChooseTheHouseAndItsMovie()
	{
		writeMovie("SmashIn2", 30f);
		GameHost.Boot(LevelOrderManager.LevelOrder.Story, GameHost.HUB_LEVEL);
		ObjectPool.carryOverLevelData.SetParameter(CarryOverLevelData.HUB_STARTDISK2INTRO, true);
		Assert.True(GameHost.RunUntilLevelStarted());
		Assert.True(GameHost.JoinWithKeyboard());
		HubLevel hub = GameHost.currentLevel.GetComponent<HubLevel>();
		Assert.Equal(HubLevel.StartPosition.InsideHouse2, hub.startPosition);
		Assert.Same(hub.smashInMaterial2, hub.fullScreenQuadRenderer.sharedMaterial);
		Assert.True(((MovieTexture)hub.videoPlayer.renderer.sharedMaterial.mainTexture).isPlaying);
		Assert.True(GameHost.gameManager.isPlayingFullscreenVideo);
		Assert.False(ObjectPool.carryOverLevelData.ContainsParameter(CarryOverLevelData.HUB_STARTDISK2INTRO));

		// The intro of the first disk while the border is closed: house 1, whose movie is missing
		// here, so the player waits with no full-screen video and the menu button opens the pause
		// menu.
		ObjectPool.carryOverLevelData.SetParameter(CarryOverLevelData.HUB_STARTDISKINTRO, true);
		hub = goToHub();
		Assert.Equal(HubLevel.StartPosition.InsideHouse1, hub.startPosition);
		Assert.False(GameHost.gameManager.isPlayingFullscreenVideo);
		GameHost.Tap(KeyCode.Escape);
		Assert.True(GameHost.gameGUI.pauseMenu.isActive);
		GameHost.Tap(KeyCode.Escape);
		Assert.True(EngineHost.RunUntil(() => !GameHost.pauseManager.isPaused(), 120));

		// No key: outside house 1, with the main theme.
		hub = goToHub();
		Assert.Equal(HubLevel.StartPosition.OutsideHouse1, hub.startPosition);
		Assert.True(source(hub.slowMainTheme).isPlaying);
	}

	/// <summary>
	/// Back to the hub through the scene manager, once the current level's fade-in is over.
	/// </summary>
	private static HubLevel goToHub()
	{
		EngineHost.RunSeconds(1f);
		Level previous = GameHost.currentLevel;
		GameHost.sceneManager.GoToLevelSelect(SceneManager.TransitionEffect.FadeToBlack);
		Assert.True(GameHost.RunUntilLevelStarted(previous));
		return GameHost.currentLevel.GetComponent<HubLevel>();
	}

	/// <summary>
	/// Writes StreamingAssets/&lt;name&gt;.ogv: an Ogg file holding a Vorbis stream of the given length.
	/// </summary>
	private static void writeMovie(string name, float seconds)
	{
		const int RATE = 1000;
		string path = Path.Combine(Application.streamingAssetsPath, name + ".ogv");
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		using (BinaryWriter writer = new BinaryWriter(File.Create(path))) {
			byte[] header = new byte[42];
			header[0] = 1;
			"vorbis"u8.ToArray().CopyTo(header, 1);
			System.BitConverter.GetBytes(RATE).CopyTo(header, 12);
			oggPage(writer, 2, 0, header);
			oggPage(writer, 4, (long)(seconds * RATE), new byte[1]);
		}
	}

	private static void oggPage(BinaryWriter writer, byte headerType, long granule, byte[] body)
	{
		writer.Write("OggS"u8.ToArray());
		writer.Write((byte)0);
		writer.Write(headerType);
		writer.Write(granule);
		writer.Write(1);
		writer.Write(0);
		writer.Write(0);
		writer.Write((byte)1);
		writer.Write((byte)body.Length);
		writer.Write(body);
	}
}
