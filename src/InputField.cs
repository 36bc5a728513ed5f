/*
 * Lets the player enter text one character slot at a time, using 30 cloned slot objects. Left and
 * right move a slot index and highlight that slot, and up and down step the character in the
 * current slot. Typed characters are written into the current slot and then the index advances.
 * Awake registers the handlers on the shared controls and OnDestroy removes them. Each handler
 * returns early while the object is inactive.
 */
using UnityEngine;
using System.Collections.Generic;

public class InputField : MonoBehaviour {
	private int _position;
	private Controls _controls;
	public InputFieldCharacter inputFieldCharacterPrefab;
	private List<InputFieldCharacter> _inputFieldCharacters = new List<InputFieldCharacter>();

	private void Awake () {
		_controls = ObjectPool.gameManager.controls;

		if ( _controls != null ) {
			_controls.onButtonDown[(int) Controls.Button.LEFT] += handleOnButtonLeft;
			_controls.onButtonDown[(int) Controls.Button.RIGHT] += handleOnButtonRight;
			_controls.onButtonDown[(int) Controls.Button.UP] += handleOnButtonUp;
			_controls.onButtonDown[(int) Controls.Button.DOWN] += handleOnButtonDown;
		}

		// The prefab stays as a hidden template. Each clone shares its parent, y and z, and the
		// clones are spaced 0.2 apart along x from 0.3, so slot 0 sits at 0.3 and slot 29 at 6.1.
		inputFieldCharacterPrefab.gameObject.SetActive(false);
		for (int i = 0; i < 30; i++) {
			InputFieldCharacter inputFieldCharacter = Instantiate(inputFieldCharacterPrefab) as InputFieldCharacter;
			inputFieldCharacter.gameObject.SetActive(true);
			inputFieldCharacter.transform.parent = inputFieldCharacterPrefab.transform.parent;
			inputFieldCharacter.transform.localPosition = new Vector3(
				0.3f + i * 0.2f,
				inputFieldCharacterPrefab.transform.localPosition.y,
				inputFieldCharacterPrefab.transform.localPosition.z
			);
			_inputFieldCharacters.Add(inputFieldCharacter);
		}
	}

	public void OnDestroy () {
		// Fetches the controls again before removing the handlers added in Awake.
		_controls = ObjectPool.gameManager.controls;
		
		if ( _controls != null ) {
			_controls.onButtonDown[(int) Controls.Button.LEFT] -= handleOnButtonLeft;
			_controls.onButtonDown[(int) Controls.Button.RIGHT] -= handleOnButtonRight;
			_controls.onButtonDown[(int) Controls.Button.UP] -= handleOnButtonUp;
			_controls.onButtonDown[(int) Controls.Button.DOWN] -= handleOnButtonDown;
		}
	}

	private void handleOnButtonLeft (Controller controller) {
		// The control events are raised whatever this object's active state is, so each handler
		// checks it.
		if ( ! gameObject.activeSelf ) {
			return;
		}
		// The index has no bound here. Outside 0 to 29, updatePosition highlights no slot and the
		// up, down and typing handlers do nothing.
		_position--;
		updatePosition();
	}

	private void handleOnButtonRight (Controller controller) {
		if ( ! gameObject.activeSelf ) {
			return;
		}
		_position++;
		updatePosition();
	}

	private void updatePosition () {
		if ( ! gameObject.activeSelf ) {
			return;
		}
		Debug.Log("update position..." + _position);
		for (int i = 0; i < _inputFieldCharacters.Count; i++) {
			if ( i == _position ) {
				_inputFieldCharacters[i].Select();
			}
			else {
				_inputFieldCharacters[i].Deselect();
			}
		}
	}

	private void handleOnButtonUp (Controller controller) {
		Debug.Log("handle on button up..." + this);
		if ( ! gameObject.activeSelf ) {
			return;
		}
		if ( _position >= 0 && _position < _inputFieldCharacters.Count && (Object) _inputFieldCharacters[_position] != null ) {
			_inputFieldCharacters[_position].NextCharacter();
		}
	}

	private void handleOnButtonDown (Controller controller) {
		if ( ! gameObject.activeSelf ) {
			return;
		}
		if ( _position >= 0 && _position < _inputFieldCharacters.Count && (Object) _inputFieldCharacters[_position] != null ) {
			_inputFieldCharacters[_position].PreviousCharacter();
		}
	}

	private void Start () {
	}

	private void Update () {
		if ( ! gameObject.activeSelf ) {
			return;
		}
		if ( Input.inputString != string.Empty ) {
			char[] chars = Input.inputString.ToCharArray();
			for (int i = 0; i < chars.Length; i++) {
				addCharacter(chars[i]);
			}
		}
	}

	private void addCharacter (char character) {
		if ( ! gameObject.activeSelf ) {
			return;
		}
		// A character typed at an out-of-range position is dropped. After the last slot the index
		// moves to 30, and further typing is ignored until the index is moved back.
		if ( _position >= 0 && _position < _inputFieldCharacters.Count && (Object) _inputFieldCharacters[_position] != null ) {
			_inputFieldCharacters[_position].SetCharacter(character);
			_position++;
		}
	}
}
