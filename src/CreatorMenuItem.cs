/*
 * Drives one button of the creator menu: it tracks visible, selected and activated flags, animates
 * its icon, text and background to match them, and may own sub-items that open as a submenu. Each
 * frame Update hit-tests the cursor against 2D colliders and selects the hovered sub-item. The
 * BUTTON1 handler then activates that sub-item, fires OnSubItemChanged and copies its icon. Items
 * with isTextInput instead collect typed characters while activated, sanitize them in updateText
 * and show them in updateTextfield. E restores the text from before activation and SPACE keeps it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using Holoville.HOTween;

public class CreatorMenuItem : MonoBehaviour {
	public bool isTextInput = false;
	public Cursor cursor;

	private Collider2D _collider;
	private tk2dSprite _sprite;
	public tk2dSprite _backgroundSprite;
	public tk2dSlicedSprite _backgroundSlicedSprite;
	public tk2dTextMesh _textMesh;
	public tk2dTextMesh previewTextMesh;
	public int textInputMaxCharacter = 64;
	private string _text = string.Empty;
	private string _previewText;
	private string _previousText = string.Empty;

	private PauseManager _pauseManager;

	public bool hideSubItemsWhenDeselected = true;
	private bool _isSelected = false;
	private bool _isActivated = false;
	/// <summary>
	/// Holds the pending delayed hide started by Deselect or SetInvisible(delay). The parent's
	/// Select cancels it once the cursor reaches a sub-item.
	/// </summary>
	private CallDelayer _setInvisibleCallDelayer = new CallDelayer();
	private bool _isVisible = true;
	public bool allowChangeIcon = true;
	public List<CreatorMenuItem> subItems;
	private CreatorMenuItem _activatedSubItem = null;

	public Controls _controls;
	public Camera guiCam;
	public delegate void SubItemChangedDeletegate(CreatorMenuItem thisMenuItem, CreatorMenuItem subMenuItem);
	public SubItemChangedDeletegate OnSubItemChanged;
	public delegate void TextChangedDelegate();
	public TextChangedDelegate OnTextChanged;

	public tk2dSprite sprite {
		get { return _sprite; }
	}

	public string text {
		get { return _text; }
		set {
			_text = value;

			if ( _textMesh != null ) {
				updateText();
				updateTextfield();
			}
		}
	}

	public CreatorMenuItem activatedSubItem {
		get { return _activatedSubItem; }
	}

	public string activatedSubItemName {
		get { return _activatedSubItem.name; }
	}

	public string name {
		get { return gameObject.name; }
	} 

	public bool isSelected {
		get { return _isSelected; }
	}

	public bool isActivated {
		get { return _isActivated; }
	}

	private void Awake () {
		_pauseManager = ObjectPool.pauseManager;

		_collider = GetComponent<Collider2D>();
		_sprite = GetComponent<tk2dSprite>();
		// The background is the first child sprite that is not the item's own icon sprite.
		_backgroundSprite = new List<tk2dSprite>(GetComponentsInChildren<tk2dSprite>()).Find(delegate(tk2dSprite s) {
			return s != _sprite;
		});
		_backgroundSlicedSprite = GetComponentInChildren<tk2dSlicedSprite>();
		if ( _textMesh == null )
			_textMesh = GetComponentInChildren<tk2dTextMesh>();

		if ( previewTextMesh != null ) {
			_previewText = previewTextMesh.text;
		}

		// Every item subscribes to the shared controls, so one click reaches all items and each
		// one activates its own selected sub-item.
		_controls = ObjectPool.gameManager.controls;
		if ( _controls != null ) {
			_controls.onButtonDown[(int) Controls.Button.BUTTON1] += onHandleButtonClick;
			_controls.onButtonDown[(int) Controls.Button.E] += onHandleButtonInputCancel;
			_controls.onButtonDown[(int) Controls.Button.SPACE] += onHandleButtonInputOk;
		}
	}

	private void Start () {
		tween();
		foreach (CreatorMenuItem subItem in subItems) {
			subItem.SetInvisible();
		}
	}

	private void Update () {
		if ( _controls == null ) {
			return;
		}
		if (isTextInput) {
			if ( _isActivated ) {
				// Backspace removes the last character and any other character is appended.
				// updateText then filters out an appended character again if it is not allowed.
				foreach (char c in Input.inputString) {
					if ( c == "\b"[0] ) {
						if ( _text.Length > 0 ) {
							_text = _text.Remove(_text.Length - 1);
							updateText();
							updateTextfield();
						}
					}
					else {
						_text += c;
						updateText();
						updateTextfield();
					}
				}
			}
			// This runs every frame so the caret blinks, which also means OnTextChanged fires
			// every frame for text inputs.
			updateTextfield();
		}

		if ( guiCam == null )
			return;

		CreatorMenuItem selectedItem = null;
		if ( cursor == null )
			return;
		
		Vector2 cursorPos = guiCam.ScreenToWorldPoint(new Vector3(cursor.screenPositon.x, cursor.screenPositon.y, 10));
		// tween disables the collider of hidden items, so they are skipped here. When several menu
		// items overlap the point, the last one returned wins, and null means nothing is hovered.
		Collider2D[] colliders = Physics2D.OverlapPointAll(cursorPos);
		foreach (Collider2D collider in colliders) {
			CreatorMenuItem menuItem = collider.GetComponent<CreatorMenuItem>();
			if ( menuItem != null ) {
				selectedItem = menuItem;
			}
		}
		this.Select(selectedItem);
	}

	private void updateText () {
		if ( _text == null )
			_text = string.Empty;

		// Keeps letters, digits, space and the listed punctuation, then collapses runs of spaces.
		// With the default limit of 64, a 70-character text becomes its first 64 characters plus
		// '…'. The next pass strips the ellipsis too, so further typing keeps the text at 64
		// characters plus the ellipsis.
		Regex regex = new Regex("[^a-zA-Z0-9 !#$%&()*+,\\-./:;=?@\\[\\\\\\]^_`\"']");
		_text = regex.Replace(_text, string.Empty);
		_text = Regex.Replace(_text, " {2,}", " ");
		if ( _text.Length > textInputMaxCharacter )
			_text = _text.Substring(0, textInputMaxCharacter) + '…';
	}

	private void updateTextfield () {
		if ( isTextInput && _textMesh != null ) {
			_textMesh.text = _text;
			if ( _isActivated ) {
				// The caret shows during the second half of each real-time second, whatever the
				// time scale.
				if ( Time.realtimeSinceStartup % 1 > 0.5f )
					_textMesh.text += "|";
				if ( previewTextMesh != null ) {
					previewTextMesh.text = string.Empty;
				}
			}
			else if (_text == string.Empty) {
				if ( previewTextMesh != null ) {
					previewTextMesh.text = _previewText;
				}
			}
			else if ( previewTextMesh != null ) {
				previewTextMesh.text = string.Empty;
			}

			if ( OnTextChanged != null ) {
				OnTextChanged();
			}
		}
	}

	private void onHandleButtonClick (Controller controller) {
		if ( !_pauseManager.isPaused() ) {
			ActivateSelectedItem();
		}
	}

	private void onHandleButtonInputCancel (Controller controller) {
		if ( !_pauseManager.isPaused() ) {
			if (_isActivated) {
				// Cancel restores the text saved by Activate before leaving edit mode.
				_text = _previousText;
				updateText();
				updateTextfield();
				Deactivate();
			}
		}
	}

	private void onHandleButtonInputOk (Controller controller) {
		Debug.LogWarning("handle button input ok");
		if ( !_pauseManager.isPaused() ) {
			if ( _isActivated ) {
				Deactivate();
			}
		}
	}

	public void Select (CreatorMenuItem selectedSubItem) {
		// A hovered object that is neither a sub-item nor null is ignored and the current
		// selection stays. Pending hides are cancelled only when a sub-item is hovered, so the
		// submenu stays open after the parent's Deselect scheduled it to close.
		if ( subItems.Contains(selectedSubItem) || (Object) selectedSubItem == null ) {
			foreach (CreatorMenuItem subItem in subItems) {
				if ( subItems.Contains(selectedSubItem) )
					subItem.CancelInvisibleCallDelayer();
				if ( (Object) subItem == (Object) selectedSubItem ) {
					subItem.Select();
				}
				else {
					subItem.Deselect();
				}
			}
		}
	}

	public void ActivateSelectedItem () {
		foreach (CreatorMenuItem subItem in subItems) {
			if (subItem.isSelected) {
				subItem.Activate();
				// OnSubItemChanged fires only when the activated sub-item differs from the
				// previous one.
				if ( (Object) _activatedSubItem != (Object) subItem && OnSubItemChanged != null)
					OnSubItemChanged(this, subItem);
				_activatedSubItem = subItem;
				if ( allowChangeIcon && subItem._sprite != null ) {
					_sprite.SetSprite(subItem._sprite.spriteId);
				}
			}
			else {
				subItem.Deactivate();
			}
		}
	}

	private void killTweens () {
		if ( _sprite != null ) {
			HOTween.Kill(_sprite);
		}
		// Unity's overloaded comparison makes this false once the component is destroyed, so the
		// transform is not touched then.
		if ( this != null ) {
			HOTween.Kill(transform);
		}
	}

	public void SetVisible (float delay = 0.0f) {
		if ( _isVisible == false ) {
			_isVisible = true;
			killTweens();
			tween();
		}
	}

	public void SetInvisible () {
		SetInvisible(0.0f);
	}

	public void CancelInvisibleCallDelayer () {
		_setInvisibleCallDelayer.Cancel();
	}

	public void SetInvisible (float delay) {
		CancelInvisibleCallDelayer();
		// Any earlier pending hide is cancelled first. A positive delay then only schedules a
		// later hide through the call delayer, while zero hides at once.
		if ( delay > 0.0f ) {
			_setInvisibleCallDelayer.DelayCall(SetInvisible, delay, UpdateType.TimeScaleIndependentUpdate);
		}
		else if ( _isVisible == true) {
			_isVisible = false;
			killTweens();
			tween();
		}
	}

	public void Select(float delay = 0.0f) {
		if ( _isSelected == false ) {
			_isSelected = true;
			killTweens();
			tween();
		}
	}

	public void Deselect (float delay = 0.0f) {
		if ( _isSelected == true ) {
			_isSelected = false;
			killTweens();
			tween();
			if ( hideSubItemsWhenDeselected ) {
				foreach (CreatorMenuItem subItem in subItems) {
					// The one-second delay leaves time to move the cursor from the parent onto its
					// sub-items before they close.
					subItem.SetInvisible(1.0f);
				}
			}
		}
	}

	public void Activate(float delay = 0.0f) {
		if ( _isActivated == false ) {
			_isActivated = true;
			killTweens();
			tween();
			// Saved so onHandleButtonInputCancel can restore it.
			if ( isTextInput )
				_previousText = _text;
		}
	}

	public void Deactivate (float delay = 0.0f) {
		if ( _isActivated == true ) {
			_isActivated = false;
			killTweens();
			tween();

			foreach (CreatorMenuItem subItem in subItems) {
				subItem.SetInvisible();
			}
		}
	}

	/// <summary>
	/// Maps the eight combinations of visible, selected and activated to a target look. Every
	/// invisible state fades to alpha 0 at scale 0.75, and visible idle dims text and icon to 0.25.
	/// Activated shows full alpha. Selected but not activated grows to scale 1 and hides the
	/// sub-items, while selected and activated shows them. The collider follows visibility so
	/// invisible items cannot be hovered.
	/// </summary>
	private void tween (float delay = 0.0f) {
		if ( _collider != null )
			_collider.enabled = _isVisible;

		if ( !_isVisible && !_isSelected && !_isActivated ) {
			setScale(0.75f);
			setColor(0.0f);
			setBackgroundColor(0.0f);
		}

		if ( !_isVisible && !_isSelected && _isActivated ) {
			setScale(0.75f);
			setColor(0.0f);
			setBackgroundColor(0.0f);
		}

		if ( !_isVisible && _isSelected && !_isActivated ) {
			setScale(0.75f);
			setColor(0.0f);
			setBackgroundColor(0.0f);
		}

		if ( !_isVisible && _isSelected && _isActivated ) {
			setScale(0.75f);
			setColor(0.0f);
			setBackgroundColor(0.0f);
		}

		if ( _isVisible && !_isSelected && !_isActivated ) {
			setScale(0.75f);
			setColor(0.25f);
			setBackgroundColor(1f);
		}

		if ( _isVisible && !_isSelected && _isActivated ) {
			setScale(0.75f);
			setColor(1f);
			setBackgroundColor(1f);
		}

		if ( _isVisible && _isSelected && !_isActivated ) {
			setScale(1f);
			setColor(1f);
			setBackgroundColor(1f);
			foreach (CreatorMenuItem subItem in subItems) {
				subItem.SetInvisible();
			}
		}

		if ( _isVisible && _isSelected && _isActivated ) {
			setScale(0.75f);
			setColor(1f);
			setBackgroundColor(1f);
			foreach (CreatorMenuItem subItem in subItems) {
				subItem.SetVisible();
			}
		}
	}

	private void setScale(float scale, float delay = 0.0f) {
		if ( _sprite != null ) {
			// Each tween lasts 0.25 seconds and ignores time scale, so menus still animate while
			// the game is paused.
			HOTween.To(_sprite, 0.25f, new TweenParms().Delay(delay).Prop("scale", new Vector3(scale, scale, 1f)).UpdateType(UpdateType.TimeScaleIndependentUpdate).Ease(EaseType.EaseOutBack));
		}
	}

	private void setBackgroundColor(float alpha, float delay = 0.0f) {
		if ( _backgroundSprite != null ) {
			HOTween.To(_backgroundSprite, 0.25f, new TweenParms().Delay(delay).Prop("color", new Color(1, 1, 1, alpha)).UpdateType(UpdateType.TimeScaleIndependentUpdate).Ease(EaseType.EaseOutQuad));
		}
		if ( _backgroundSlicedSprite != null ) {
			HOTween.To(_backgroundSlicedSprite, 0.25f, new TweenParms().Delay(delay).Prop("color", new Color(1, 1, 1, alpha)).UpdateType(UpdateType.TimeScaleIndependentUpdate).Ease(EaseType.EaseOutQuad));
		}
	}

	private void setColor(float alpha, float delay = 0.0f) {
		if ( _textMesh != null ) {
			HOTween.To(_textMesh, 0.25f, new TweenParms().Delay(delay).Prop("color", new Color(1, 1, 1, alpha)).UpdateType(UpdateType.TimeScaleIndependentUpdate).Ease(EaseType.EaseOutQuad));
		}
		if ( previewTextMesh != null ) {
			// The preview text always fades to half of the requested alpha.
			HOTween.To(previewTextMesh, 0.25f, new TweenParms().Delay(delay).Prop("color", new Color(1, 1, 1, 0.5f * alpha)).UpdateType(UpdateType.TimeScaleIndependentUpdate).Ease(EaseType.EaseOutQuad));
		}
		if ( _sprite != null ) {
			HOTween.To(_sprite, 0.25f, new TweenParms().Delay(delay).Prop("color", new Color(1, 1, 1, alpha)).UpdateType(UpdateType.TimeScaleIndependentUpdate).Ease(EaseType.EaseOutQuad));
		}
	}
}
