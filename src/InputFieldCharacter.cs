using UnityEngine;

/// <summary>
/// One character slot of an InputField, shown by a tk2dTextMesh child. Up and down cycle through
/// CHARACTERS (a space, then A to Z and 0 to 9, wrapping); typing sets any character. The
/// selected slot is drawn in selectedColor.
/// </summary>
public class InputFieldCharacter : MonoBehaviour {
	private const string CHARACTERS = " ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

	public tk2dTextMesh textMesh;
	public Color selectedColor = new Color(1f, 0.8f, 0f, 1f);
	public Color deselectedColor = Color.white;

	private char _character = ' ';

	private void Awake () {
		if ( textMesh == null ) {
			textMesh = GetComponentInChildren<tk2dTextMesh>();
		}
		Deselect();
		updateText();
	}

	public void Select () {
		setColor(selectedColor);
	}

	public void Deselect () {
		setColor(deselectedColor);
	}

	public void NextCharacter () {
		stepCharacter(1);
	}

	public void PreviousCharacter () {
		stepCharacter(-1);
	}

	public void SetCharacter (char character) {
		_character = character;
		updateText();
	}

	/// <summary>
	/// A typed character that is not in CHARACTERS steps from the space.
	/// </summary>
	private void stepCharacter (int step) {
		int index = Mathf.Max(0, CHARACTERS.IndexOf(char.ToUpperInvariant(_character)));
		index = (index + step + CHARACTERS.Length) % CHARACTERS.Length;
		SetCharacter(CHARACTERS[index]);
	}

	private void updateText () {
		if ( textMesh != null ) {
			textMesh.text = _character.ToString();
			textMesh.Commit();
		}
	}

	private void setColor (Color color) {
		if ( textMesh != null ) {
			textMesh.color = color;
			textMesh.Commit();
		}
	}
}
