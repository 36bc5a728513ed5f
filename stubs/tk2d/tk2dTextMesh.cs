// Stand-in for 2D Toolkit's tk2dTextMesh: keeps its text and colour (the font and its mesh are not here).
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class tk2dTextMesh : MonoBehaviour
{
	private string _text = "";
	private Color _color = Color.white;

	public string text
	{
		get { return _text; }
		set { _text = value; }
	}

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	/// <summary>Builds the text's mesh from what was set; no mesh is drawn here, so what was set simply stays.</summary>
	public void Commit()
	{
	}
}
