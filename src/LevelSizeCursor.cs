using UnityEngine;

/// <summary>
/// The level creator's resize outline: four grabbable borders on the edges of a level of the given
/// size, shifted down-left by the offset (dragging the left or bottom border grows the level that
/// way). The level creator looks for the borders with the GUI camera, so each border is put where
/// its level edge shows on screen, in the GUI camera's space, and kept there as the level camera
/// moves and zooms. Without the two cameras the borders lie on the level's edges in level space.
/// </summary>
public class LevelSizeCursor : MonoBehaviour
{
	public LevelSizeBorder leftBorder;
	public LevelSizeBorder rightBorder;
	public LevelSizeBorder topBorder;
	public LevelSizeBorder bottomBorder;

	// The camera that shows the level and the one that shows the editor's GUI; taken from the
	// scene's LevelCreator when not set.
	public Camera levelCam;
	public Camera guiCam;

	// How thick a border is to grab, in screen pixels.
	public float borderThickness = 16f;

	private int _width;
	private int _height;
	private int _offsetX;
	private int _offsetY;

	private void Awake()
	{
		createBorders();
	}

	private void LateUpdate()
	{
		placeBorders();
	}

	public void SetDimensions(int width, int height)
	{
		_width = width;
		_height = height;
		placeBorders();
	}

	public void SetOffset(int x, int y)
	{
		_offsetX = x;
		_offsetY = y;
		placeBorders();
	}

	private void createBorders()
	{
		if (leftBorder == null) leftBorder = createBorder("LeftBorder");
		if (rightBorder == null) rightBorder = createBorder("RightBorder");
		if (topBorder == null) topBorder = createBorder("TopBorder");
		if (bottomBorder == null) bottomBorder = createBorder("BottomBorder");
	}

	private LevelSizeBorder createBorder(string borderName)
	{
		GameObject border = new GameObject(borderName, typeof(BoxCollider2D), typeof(LevelSizeBorder));
		border.layer = gameObject.layer;
		border.transform.parent = transform;
		border.transform.localRotation = Quaternion.identity;
		border.transform.localScale = Vector3.one;
		return border.GetComponent<LevelSizeBorder>();
	}

	private void findCameras()
	{
		if (levelCam != null && guiCam != null)
		{
			return;
		}
		LevelCreator levelCreator = FindObjectOfType<LevelCreator>();
		if (levelCreator != null)
		{
			if (guiCam == null) guiCam = levelCreator.guiCam;
			if (levelCam == null && levelCreator.gameCam != null) levelCam = levelCreator.gameCam.camera;
		}
	}

	private void placeBorders()
	{
		createBorders();
		findCameras();

		float left = -_offsetX;
		float bottom = -_offsetY;
		Vector2 bottomLeft = toBorderSpace(new Vector2(left, bottom));
		Vector2 topRight = toBorderSpace(new Vector2(left + _width, bottom + _height));

		float thickness = 0.5f;
		if (levelCam != null && guiCam != null)
		{
			thickness = Mathf.Abs(guiCam.ScreenToWorldPoint(new Vector3(borderThickness, 0f, 0f)).x - guiCam.ScreenToWorldPoint(Vector3.zero).x);
		}

		float centerX = (bottomLeft.x + topRight.x) / 2f;
		float centerY = (bottomLeft.y + topRight.y) / 2f;
		float sizeX = Mathf.Abs(topRight.x - bottomLeft.x);
		float sizeY = Mathf.Abs(topRight.y - bottomLeft.y);

		placeBorder(leftBorder, new Vector2(bottomLeft.x, centerY), new Vector2(thickness, sizeY));
		placeBorder(rightBorder, new Vector2(topRight.x, centerY), new Vector2(thickness, sizeY));
		placeBorder(bottomBorder, new Vector2(centerX, bottomLeft.y), new Vector2(sizeX, thickness));
		placeBorder(topBorder, new Vector2(centerX, topRight.y), new Vector2(sizeX, thickness));
	}

	// A level position where it shows on screen, in the GUI camera's space.
	private Vector2 toBorderSpace(Vector2 levelPosition)
	{
		if (levelCam == null || guiCam == null)
		{
			return levelPosition;
		}
		return (Vector2)guiCam.ScreenToWorldPoint(levelCam.WorldToScreenPoint(new Vector3(levelPosition.x, levelPosition.y, 0f)));
	}

	private void placeBorder(LevelSizeBorder border, Vector2 center, Vector2 size)
	{
		border.transform.position = new Vector3(center.x, center.y, transform.position.z);

		BoxCollider2D box = border.GetComponent<BoxCollider2D>();
		if (box != null)
		{
			Vector3 scale = border.transform.lossyScale;
			box.center = Vector2.zero;
			box.size = new Vector2(scale.x != 0f ? size.x / Mathf.Abs(scale.x) : size.x, scale.y != 0f ? size.y / Mathf.Abs(scale.y) : size.y);
		}
	}
}
