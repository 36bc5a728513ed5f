/*
 * Keeps one pointer position in three spaces at once, screen pixels, GUI-camera world and
 * level-camera world, and draws the cursor sprite and a grid highlight from it. Setting any of the
 * three properties recomputes the other two through the two cameras. SnapToScreenPosition instead
 * glides the screen position to a target over 0.2 seconds. Update moves the sprite to the GUI
 * position each frame and sizes the grid square to one level unit. SetIcon picks the sprite and
 * shows the grid only for drawing and erasing.
 */
using UnityEngine;

using Holoville.HOTween;

public class Cursor : MonoBehaviour {
	public tk2dSlicedSprite gridSprite;
	public Camera guiCam;
	public Camera levelCam;

	private tk2dSprite _sprite;

	private Vector2 _screenPosition;
	/// <summary>
	/// These are public so the snap tween can animate them by name; updateScreenPosition copies
	/// them back into _screenPosition.
	/// </summary>
	public float screenPosX = 0.0f;
	public float screenPosY = 0.0f;
	/// <summary>
	/// Last snap target. SnapToScreenPosition compares against it so repeated calls with the same
	/// target do not restart the tween.
	/// </summary>
	private Vector2 _snapScreenPosition;
	private Vector2 _guiPosition;
	private Vector2 _levelPosition;

	public Vector2 screenPositon {
		get { return getScreenPosition(); }
		set { setScreenPosition(value); }
	}

	public Vector2 guiPosition {
		get { return getGUIPosition(); }
		set { setGUIPosition(value); }
	}

	public Vector2 levelPosition {
		get { return getLevelPosition(); }
		set { setLevelPosition(value); }
	}

	public void Awake () {
		_sprite = GetComponent<tk2dSprite>();
	}

	public void Update () {
		transform.position = new Vector3(_guiPosition.x, _guiPosition.y, transform.position.z);

		// Rounds the level position to a whole-unit cell: x = 3.2 gives Round(2.7) + 0.5 = 3.5 for
		// p1 and 4.5 for p2, one cell apart. Both points pass through the screen into GUI space,
		// so p2.x minus p1.x is one level unit's width in GUI units.
		Vector3 p1 = guiCam.ScreenToWorldPoint(levelCam.WorldToScreenPoint(new Vector2(Mathf.Round(_levelPosition.x - 0.5f) + 0.5f, Mathf.Round(_levelPosition.y - 0.5f) + 0.5f)));
		Vector3 p2 = guiCam.ScreenToWorldPoint(levelCam.WorldToScreenPoint(new Vector2(Mathf.Round(_levelPosition.x - 0.5f) + 1.5f, Mathf.Round(_levelPosition.y - 0.5f) + 1.5f)));
		gridSprite.transform.position = new Vector3(p1.x, p1.y, gridSprite.transform.position.z);
		float mx = p2.x - p1.x;
		// Never smaller than 0.28 times 128 per side, so the square stays visible when zoomed far
		// out.
		gridSprite.dimensions = Mathf.Max(0.28f, mx) * new Vector2(128, 128);
	}

	public void SetIcon (Icon icon) {
		if ( icon == Icon.Hand )
			_sprite.SetSprite("HandCursor");
		if ( icon == Icon.Grab )
			_sprite.SetSprite("GrabCursor");
		if ( icon == Icon.GrabClose )
			_sprite.SetSprite("GrabCursorClosed");
		if ( icon == Icon.ZoomIn )
			_sprite.SetSprite("ZoomInCursor");
		if ( icon == Icon.ZoomOut )
			_sprite.SetSprite("ZoomOutCursor");
		if ( icon == Icon.Draw )
			_sprite.SetSprite("DrawCursor");
		if ( icon == Icon.Erase )
			_sprite.SetSprite("EraserCursor");
		if ( icon == Icon.Forbidden )
			_sprite.SetSprite("Forbidden");
		if ( icon == Icon.ResizeHorizontal )
			_sprite.SetSprite("ResizeHorizontalCursor");
		if ( icon == Icon.ResizeVertical )
			_sprite.SetSprite("ResizeVerticalCursor");
		if ( icon == Icon.Pointer )
			_sprite.SetSprite("PointerCursor");

		gridSprite.renderer.enabled = (icon == Icon.Draw || icon == Icon.Erase);
	}

	private Vector2 getScreenPosition () {
		return _screenPosition;
	}

	private void setScreenPosition (Vector2 position) {
		// A direct set cancels any running snap tween so that tween cannot overwrite the new
		// position.
		HOTween.Kill(this);
		_snapScreenPosition = position;
		
		_screenPosition = position;
		_guiPosition = (Vector2) guiCam.ScreenToWorldPoint( new Vector3(_screenPosition.x, _screenPosition.y, 1) );
		_levelPosition = (Vector2) levelCam.ScreenToWorldPoint( new Vector3(_screenPosition.x, _screenPosition.y, 1) );
	}

	public void SnapToScreenPosition (Vector2 p) {
		if ( p != _snapScreenPosition ) {
			Debug.Log ("TWEEN!" + _screenPosition);

			// The tween starts from the current screen position. OnUpdate and OnComplete recompute
			// the GUI and level positions from the animated fields.
			screenPosX = _screenPosition.x;
			screenPosY = _screenPosition.y;
			HOTween.To( this, 0.2f, new TweenParms().
				Prop("screenPosX", p.x).
				Prop("screenPosY", p.y).
				Ease(EaseType.Linear).
				OnUpdate(updateScreenPosition).
				OnComplete(updateScreenPosition)
			);
			_snapScreenPosition = p;
		}
	}

	private void updateScreenPosition () {
		Debug.Log("tween...");
		_screenPosition = new Vector2(screenPosX, screenPosY);
		_guiPosition = (Vector2) guiCam.ScreenToWorldPoint( new Vector3(_screenPosition.x, _screenPosition.y, 1) );
		_levelPosition = (Vector2) levelCam.ScreenToWorldPoint( new Vector3(_screenPosition.x, _screenPosition.y, 1) );
	}

	private Vector2 getGUIPosition () {
		return _guiPosition;
	}

	private void setGUIPosition (Vector2 position) {
		_guiPosition = position;
		// Converts GUI to screen with guiCam, then screen to level with levelCam.
		// GUIToLevelPosition does the same without storing the result.
		_screenPosition = (Vector2) guiCam.WorldToScreenPoint( new Vector3(_guiPosition.x, _guiPosition.y, 1) );
		_levelPosition = (Vector2) levelCam.ScreenToWorldPoint( new Vector3(_screenPosition.x, _screenPosition.y, 1) );
	}

	private Vector2 getLevelPosition () {
		return _levelPosition;
	}

	private void setLevelPosition (Vector2 position) {
		_levelPosition = position;
		_screenPosition = (Vector2) levelCam.WorldToScreenPoint( new Vector3(_levelPosition.x, _levelPosition.y, 1) );
		_guiPosition = (Vector2) guiCam.ScreenToWorldPoint( new Vector3(_screenPosition.x, _screenPosition.y, 1) );
	}

	public Vector2 ScreenToLevelPosition (Vector2 screenPosition) {
		Vector2 p = (Vector2) levelCam.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, 1));
		return p;
	}

	public Vector2 LevelToScreenPosition (Vector2 lp) {
		Vector2 p = (Vector2) levelCam.WorldToScreenPoint(new Vector3(lp.x, lp.y, 1));
		return p;
	}

	public Vector2 ScreenToGUIPosition (Vector2 screenPosition) {
		Vector2 p = (Vector2) guiCam.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, 1));
		return p;
	}

	public Vector2 GUIToLevelPosition (Vector2 GUIPosition) {
		Vector2 p = (Vector2) guiCam.WorldToScreenPoint(new Vector3(GUIPosition.x, GUIPosition.y, 1));
		Vector2 l = (Vector2) levelCam.ScreenToWorldPoint(new Vector3(p.x, p.y, 1));
		return l;
	}

	public enum Icon {
		None,
		Hand,
		Grab,
		GrabClose,
		ZoomIn,
		ZoomOut,
		Draw,
		Erase,
		Forbidden,
		ResizeHorizontal,
		ResizeVertical,
		Pointer
	}
}
