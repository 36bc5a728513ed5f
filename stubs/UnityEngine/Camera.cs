// Stand-in for Unity's Camera: keeps its settings and converts points between world, viewport and screen; it draws nothing.
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		bool _orthographic;
		float _orthographicSize = 5f;
		float _fieldOfView = 60f;
		float _nearClipPlane = 0.3f;
		float _depth;
		int _cullingMask = -1;
		CameraClearFlags _clearFlags = CameraClearFlags.Skybox;
		RenderTexture _targetTexture;
		float _aspect;
		bool _aspectSet;

		public bool orthographic { get { return _orthographic; } set { _orthographic = value; } }
		public float orthographicSize { get { return _orthographicSize; } set { _orthographicSize = value; } }
		public float fieldOfView { get { return _fieldOfView; } set { _fieldOfView = value; } }
		public float nearClipPlane { get { return _nearClipPlane; } set { _nearClipPlane = value; } }
		public float depth { get { return _depth; } set { _depth = value; } }
		public int cullingMask { get { return _cullingMask; } set { _cullingMask = value; } }
		public CameraClearFlags clearFlags { get { return _clearFlags; } set { _clearFlags = value; } }
		public RenderTexture targetTexture { get { return _targetTexture; } set { _targetTexture = value; } }

		// The part of the target that the camera covers, in pixels: all of it (its texture, else the screen).
		public Rect pixelRect { get { return new Rect(0f, 0f, targetWidth, targetHeight); } }

		public int pixelWidth { get { return (int)Math.Round(pixelRect.width); } }
		public int pixelHeight { get { return (int)Math.Round(pixelRect.height); } }

		// Width over height of the pixel rect until a value is set.
		public float aspect
		{
			get
			{
				if (_aspectSet)
					return _aspect;
				Rect r = pixelRect;
				return r.height > 0f ? r.width / r.height : 1f;
			}
			set
			{
				_aspect = value;
				_aspectSet = true;
			}
		}

		float targetWidth { get { return _targetTexture != null ? _targetTexture.width : Screen.width; } }
		float targetHeight { get { return _targetTexture != null ? _targetTexture.height : Screen.height; } }

		// Half the height of the view at the given distance in front of the camera.
		float HalfHeightAt(float distance)
		{
			if (_orthographic)
				return _orthographicSize;
			return distance * (float)Math.Tan(_fieldOfView * Math.PI / 360.0);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Transform t = transform;
			Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
			float halfHeight = HalfHeightAt(local.z);
			float halfWidth = halfHeight * aspect;
			return new Vector3(local.x / (2f * halfWidth) + 0.5f, local.y / (2f * halfHeight) + 0.5f, local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float halfHeight = HalfHeightAt(position.z);
			float halfWidth = halfHeight * aspect;
			Vector3 local = new Vector3((position.x - 0.5f) * 2f * halfWidth, (position.y - 0.5f) * 2f * halfHeight, position.z);
			Transform t = transform;
			return t.position + t.rotation * local;
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }
	}
}
