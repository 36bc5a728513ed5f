// Stand-in for the AlienFX LightFX wrapper (AlienFXManagedWrapper): a lighting device of 3 zones with 4 lights each; colours set are applied on LFX_Update and can be read back through appliedColors (stand-in only).
using System;
using UnityEngine;

namespace AlienFXManagedWrapper
{
	public enum LFX_Result
	{
		LFX_Success,
		LFX_Failure,
		LFX_Error_NoInit,
		LFX_Error_NoDevs,
		LFX_Error_NoLights
	}

	public struct LFX_ColorStruct
	{
		public byte red;
		public byte green;
		public byte blue;
		public byte brightness;
	}

	public class LightFXController
	{
		// The device's zones and their lights, matching the 3 x 4 lights that LightManager addresses.
		public const uint NUM_DEVICES = 3;
		public const uint NUM_LIGHTS = 4;

		// Stand-in only: the colours the lights show, [device][light], as of the last LFX_Update.
		public static LFX_ColorStruct[][] appliedColors = newColors();

		private static bool _hooked;

		private bool _initialized;
		private LFX_ColorStruct[][] _pending = newColors();

		private static LFX_ColorStruct[][] newColors()
		{
			LFX_ColorStruct[][] colors = new LFX_ColorStruct[NUM_DEVICES][];
			for (int i = 0; i < colors.Length; i++)
			{
				colors[i] = new LFX_ColorStruct[NUM_LIGHTS];
			}
			return colors;
		}

		public LFX_Result LFX_Initialize()
		{
			if (!_hooked)
			{
				_hooked = true;
				EngineHost.onReset += () => appliedColors = newColors();
			}
			_initialized = true;
			return LFX_Result.LFX_Success;
		}

		// Every light back to off.
		public LFX_Result LFX_Reset()
		{
			if (!_initialized)
			{
				return LFX_Result.LFX_Error_NoInit;
			}
			_pending = newColors();
			return LFX_Result.LFX_Success;
		}

		public LFX_Result LFX_Release()
		{
			_initialized = false;
			return LFX_Result.LFX_Success;
		}

		public LFX_Result LFX_GetNumDevices(ref uint numDevices)
		{
			if (!_initialized)
			{
				return LFX_Result.LFX_Error_NoInit;
			}
			numDevices = NUM_DEVICES;
			return LFX_Result.LFX_Success;
		}

		public LFX_Result LFX_GetNumLights(uint devIndex, ref uint numLights)
		{
			if (!_initialized)
			{
				return LFX_Result.LFX_Error_NoInit;
			}
			if (devIndex >= NUM_DEVICES)
			{
				return LFX_Result.LFX_Error_NoDevs;
			}
			numLights = NUM_LIGHTS;
			return LFX_Result.LFX_Success;
		}

		public LFX_Result LFX_SetLightColor(uint devIndex, uint lightIndex, ref LFX_ColorStruct lightCol)
		{
			if (!_initialized)
			{
				return LFX_Result.LFX_Error_NoInit;
			}
			if (devIndex >= NUM_DEVICES)
			{
				return LFX_Result.LFX_Error_NoDevs;
			}
			if (lightIndex >= NUM_LIGHTS)
			{
				return LFX_Result.LFX_Error_NoLights;
			}
			_pending[devIndex][lightIndex] = lightCol;
			return LFX_Result.LFX_Success;
		}

		// The lights take the colours set since the last update.
		public LFX_Result LFX_Update()
		{
			if (!_initialized)
			{
				return LFX_Result.LFX_Error_NoInit;
			}
			LFX_ColorStruct[][] applied = newColors();
			for (int d = 0; d < NUM_DEVICES; d++)
			{
				Array.Copy(_pending[d], applied[d], NUM_LIGHTS);
			}
			appliedColors = applied;
			return LFX_Result.LFX_Success;
		}
	}
}
