/*
 * On a Steam host, starts the light SDK in Awake and then, each frame, blends the current colors
 * of every active LightEffect into one color per light. Those colors are written to the devices,
 * and the frame is committed with LFX_Update. Effects are only accepted while the SDK initialised
 * successfully. Completed effects are removed at the start of the next frame. In debug builds the
 * same blend, sampled at ten positions, is also stored in fxColors. The SDK is released on quit if
 * it was started.
 */
using UnityEngine;
using System.Collections.Generic;

using AlienFXManagedWrapper;

// Manages Cyborg keyboard's light effect based on the LightEffects being used
public class LightManager : MonoBehaviour
{
    private bool _lightFXInitialized = false;
    private LightFXController _lightFXController = new LightFXController();

    private List<LightEffect> _lightEffects = new List<LightEffect>();

    private Color[] _fxColors = new Color[10];
    
    public Color[] fxColors
    {
        get { return _fxColors; }
    }

    public void Awake()
	{
		// initialize light effect
		if (tinyAPI.Platform.host == tinyAPI.Platform.Steam)
		{
               // If initialisation fails, the flag stays false, which turns PlayLightEffect and
               // StopLightEffect into no-ops and skips all device writes.
               if (_lightFXController.LFX_Initialize() == LFX_Result.LFX_Success)
            {
               _lightFXInitialized = true;
            }

            if (!_lightFXInitialized)
                return;

			// get number of lights for each device
            _lightFXController.LFX_Reset();
			uint numLights = 0;
			uint numDevices = 0;
			_lightFXController.LFX_GetNumDevices(ref numDevices);
			for (uint deviceIndex = 0; deviceIndex < numDevices; deviceIndex++)
			{
				uint numLightsInDevice = 0;
				_lightFXController.LFX_GetNumLights(deviceIndex, ref numLightsInDevice);
				numLights += numLightsInDevice;
			}
        }
	}

	public void PlayLightEffect(LightEffect lightEffect)
	{
		if (tinyAPI.Platform.host == tinyAPI.Platform.Steam && _lightFXInitialized)
		{
			_lightEffects.Add(lightEffect);
		}
	}

	public void StopLightEffect(LightEffect lightEffect)
	{
		if (tinyAPI.Platform.host == tinyAPI.Platform.Steam && _lightFXInitialized)
		{
			if (_lightEffects.Contains(lightEffect))
				_lightEffects.Remove(lightEffect);
		}
	}

	public void Update()
	{
		if (tinyAPI.Platform.host == tinyAPI.Platform.Steam)
		{
			// Runs backwards so RemoveAt does not shift entries that have not been checked yet. An
			// effect that completes during this frame's Update is still blended once, and it is
			// removed on the next frame.
			for (int i = _lightEffects.Count - 1; i >= 0; i--)
			{
				if (_lightEffects[i].isCompleted)
					_lightEffects.RemoveAt(i);
			}
			for (int i = 0; i < _lightEffects.Count; i++)
			{
				_lightEffects[i].Update(Time.deltaTime);
			}

			if (_lightFXInitialized)
			{
                // The first pass counts every light, so getFXColor can place each light as a
                // fraction of the whole set.
                uint numTotalLights = 0;
				uint numDevices = 0;
				_lightFXController.LFX_GetNumDevices(ref numDevices);
				numDevices = 3;

                for (uint deviceIndex = 0; deviceIndex < numDevices; deviceIndex++)
				{
					uint numLights = 0;
					_lightFXController.LFX_GetNumLights(deviceIndex, ref numLights);
					numLights = 4;

                    numTotalLights += numLights;
				}

				// The index keeps counting across devices, so lights on different devices form one
				// continuous row.
				uint totalLightsIndex = 0;
                for (uint deviceIndex = 0; deviceIndex < numDevices; deviceIndex++)
				{
					uint numLights = 0;
					_lightFXController.LFX_GetNumLights(deviceIndex, ref numLights);
					numLights = 4;

                    for (uint lightIndex = 0; lightIndex < numLights; lightIndex++)
                    {
						Color fxColor = getFXColor(totalLightsIndex, numTotalLights);
						LFX_ColorStruct newLightColor = new LFX_ColorStruct();
                        // The alpha is Time.timeScale, so at a timeScale of 0 every channel
                        // becomes 0 and the lights go dark; at 0.5 they are half as bright.
                        newLightColor.red = (byte)(255f * fxColor.r * fxColor.a);
						newLightColor.green = (byte)(255f * fxColor.g * fxColor.a);
						newLightColor.blue = (byte)(255f * fxColor.b * fxColor.a);
                        newLightColor.brightness = 255;

                        _lightFXController.LFX_SetLightColor(deviceIndex, lightIndex, ref newLightColor );

                        totalLightsIndex++;
                    }
                }
            }

			// Fills the ten-entry array that fxColors exposes, without depending on any hardware.
			if (Debug.isDebugBuild)
			{
				for (uint lightIndex = 0; lightIndex < 10; lightIndex++)
				{
					_fxColors[lightIndex] = getFXColor(lightIndex, 10);
				}
			}

			_lightFXController.LFX_Update();
		}
	}

	private Color getFXColor(uint totalLightsIndex, uint numTotalLights)
	{
		float amountOfLight = 0f;
		float totalR = 0f;
		float totalG = 0f;
		float totalB = 0f;

        if (_lightEffects != null)
        {
            for (int index = 0; index < _lightEffects.Count; index++)
            {
                if (_lightEffects[index].currentColors.Count > 0)
                {
                    // Maps the light's share of the row onto the effect's color list. With 10
                    // colors and 12 lights, light 7 gets floor(10 × 7/12) = 5. An effect with one
                    // color lights every position the same.
                    int colorIndex = Mathf.FloorToInt(_lightEffects[index].currentColors.Count * ((float)totalLightsIndex / (float)numTotalLights));
                    Color color = _lightEffects[index].currentColors[colorIndex];
                    amountOfLight += color.a;
                    totalR += color.r * color.a;
                    totalG += color.g * color.a;
                    totalB += color.b * color.a;
                }
            }
			// When the combined alpha is above 1, the sums become an alpha-weighted average at
			// full strength. For example, red and blue at alpha 1 give (0.5, 0, 0.5). Below 1, the
			// premultiplied sums are scaled by the alpha again: red at 0.5 gives 0.25.
			if (amountOfLight > 1f)
			{
				totalR /= amountOfLight;
				totalG /= amountOfLight;
				totalB /= amountOfLight;
				amountOfLight = 1f;
			}
        }

		return new Color(totalR * amountOfLight, totalG * amountOfLight, totalB * amountOfLight, Time.timeScale);
	}

    void OnApplicationQuit()
	{
        if (_lightFXInitialized)
        {
            // Released only if the SDK was initialised successfully.
            _lightFXController.LFX_Release();
        }
    }
}
