using System;
using AlienFXManagedWrapper;
using UnityEngine;
using Xunit;

/// <summary>
/// Lighting: the hero's beam, fire, acid and death play light effects that LightManager
/// mixes onto the AlienFX lights (the stand-in keeps what LFX_Update applied). The host here is
/// Steam, the one host that has them.
/// </summary>
public class LightingTests : GameTest
{
	private static Hero start()
	{
		GameHost.Boot(LevelOrderManager.LevelOrder.TestScene, Play.LEVEL);
		Assert.True(GameHost.RunUntilLevelStarted());
		return Play.Join(KeyCode.Space).hero;
	}

	/// <summary>
	/// True when every one of the 3 x 4 lights shows a colour that passes test.
	/// </summary>
	private static bool allLights(Func<LFX_ColorStruct, bool> test)
	{
		foreach (LFX_ColorStruct[] device in LightFXController.appliedColors) {
			foreach (LFX_ColorStruct light in device) {
				if (!test(light)) return false;
			}
		}
		return true;
	}

	private static bool dark(LFX_ColorStruct light)
	{
		return light.red == 0 && light.green == 0 && light.blue == 0;
	}

	/// <summary>
	/// The fire's white, yellow, orange and brown: red never below green, nor green below blue.
	/// </summary>
	private static bool fire(LFX_ColorStruct light)
	{
		return light.green > 0 && light.red >= light.green && light.green >= light.blue;
	}

	/// <summary>
	/// A trigger the size of a tile on layer, at the hero, in the level.
	/// </summary>
	private static GameObject triggerAt(Hero hero, int layer, float width = 1f, float height = 1f)
	{
		GameObject go = HostParts.Child(GameHost.currentLevel.gameObject, LayerMask.LayerToName(layer));
		go.layer = layer;
		go.transform.position = hero.transform.position;
		HostParts.Box(go, width, height, true);
		return go;
	}

	[Fact]
	public void TheBeamLightsTheKeysBlueWhileItFiresAndPausingDarkensThem()
	{
		Hero hero = start();
		Assert.True(allLights(dark));

		Func<LFX_ColorStruct, bool> beamBlue = light => (light.red == 127 || light.red == 153) && light.green == 229 && light.blue == 255;
		EngineHost.SetMouseButton(0, true);
		EngineHost.RunFrames(3);
		Assert.True(allLights(beamBlue));

		// The lights carry the time scale: the pause menu's stop darkens them, resuming lights them.
		GameHost.Tap(KeyCode.Escape);
		Assert.True(EngineHost.RunUntil(() => Time.timeScale == 0f, 60));
		EngineHost.RunFrame();
		Assert.True(allLights(dark));
		GameHost.Tap(KeyCode.Escape);
		Assert.True(EngineHost.RunUntil(() => Time.timeScale == 1f, 60));
		EngineHost.RunFrame();
		Assert.True(allLights(beamBlue));

		EngineHost.SetMouseButton(0, false);
		EngineHost.RunFrames(3);
		Assert.True(allLights(dark));
	}

	[Fact]
	public void FireFlickersInFireColoursAndADeathFlashesRed()
	{
		Hero hero = start();
		GameObject torch = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Items/Torch"));
		torch.transform.parent = GameHost.currentLevel.transform;
		torch.transform.position = hero.transform.position;
		Assert.True(EngineHost.RunUntil(() => hero.isOnFire, 10));
		EngineHost.RunFrames(2);
		for (int i = 0; i < 3; i++) {
			Assert.True(allLights(fire));
			EngineHost.RunFrames(6);
		}

		// Dying (on a danger, not of the fire) puts the fire out and flashes red for half a second.
		UnityEngine.Object.Destroy(torch);
		triggerAt(hero, LayerMask.NameToLayer("Danger")).AddComponent<Danger>();
		Assert.True(EngineHost.RunUntil(() => hero.isDying, 10));
		EngineHost.RunFrames(2);
		Assert.True(allLights(light => light.red == 255 && light.green == 0 && light.blue == 0));
		// The hero comes back still burning, and so does the fire's light.
		Assert.True(EngineHost.RunUntil(() => !hero.isDying, 40));
		EngineHost.RunFrames(2);
		Assert.True(allLights(fire));
	}

	[Fact]
	public void AcidLightsItsGreensUntilWaterWashesItOff()
	{
		Hero hero = start();
		triggerAt(hero, ResourcePrefabs.ACID_LAYER);
		Assert.True(EngineHost.RunUntil(() => hero.isOnAcid, 10));
		EngineHost.RunFrames(2);
		for (int i = 0; i < 3; i++) {
			Assert.True(allLights(light => !dark(light) && light.green >= light.red && light.green >= light.blue));
			EngineHost.RunFrames(6);
		}

		triggerAt(hero, LayerMask.NameToLayer("Water"), 40f, 40f);
		Assert.True(EngineHost.RunUntil(() => hero.isInWater, 60));
		EngineHost.RunFrames(2);
		Assert.False(hero.isOnAcid);
		Assert.True(allLights(dark));
	}
}
