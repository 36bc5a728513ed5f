/*
 * Runs an in-game level editor over a UserGeneratedLevel. Pointer movement from the shared
 * controls moves a virtual cursor over the level or over one of two side menus. Update tests GUI
 * colliders under that cursor to find hovered menu items and level-size borders, and sets the
 * cursor icon and a forbidden flag that the click paths read before placing tiles, items, hero or
 * exit portal. Dragging a border previews a new size, and FixedUpdate applies the resize once the
 * click is released. Play-testing, environment changes and saving hand level data and editor state
 * through carry-over parameters. Saving also writes to Steam cloud storage.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using Holoville.HOTween;
using Holoville.HOTween.Core;

[RequireComponent(typeof(UserGeneratedLevel))]
public class LevelCreator : MonoBehaviour {
	
	/// <summary>
	/// Level being edited; every placement, resize, crop and data generation goes through it, and
	/// its width and height are the reference for all size limits below.
	/// </summary>
	private UserGeneratedLevel _level;
	public CamFollowPoint camFollowPoint;
	public Cursor cursor;
	/// <summary>
	/// Shared input object taken from the game manager in Awake. Start subscribes handlers to it
	/// and OnDestroy removes them.
	/// </summary>
	private Controls _controls;
	
	public GameCam gameCam;
	public Camera guiCam;
	public TerrainGenerator terrainGeneratorA;
	public TerrainGenerator terrainGeneratorB;
	public TerrainGenerator waterTerrainGenerator;
	public ItemsGenerator itemsGenerator;
	
	public CreatorMenu menu;
	
	public LevelSizeCursor levelSizeCursor;
	
	/// <summary>
	/// Weights that blend the three screen positions into the cursor position in Update. With the
	/// defaults (1, 0, 0) the cursor follows only the level position.
	/// </summary>
	public float showNoMenuPerc = 1;
	public float showLeftMenuPerc;
	public float showRightMenuPerc;
	
	/// <summary>
	/// Chooses which stored screen position receives mouse movement: the level position, or the
	/// left or right menu position while a show-menu button is held.
	/// </summary>
	private LevelCreator.ShownMenu _shownMenu;
	
	/// <summary>
	/// Set in Update when the cursor overlaps the menu background or any menu item. The click
	/// handler uses it to choose between menu activation and editing.
	/// </summary>
	private bool _isOverMenu;
	private bool _isOverDragBorders;
	/// <summary>
	/// Cursor position in level units at the moment a click started; resize preview and resize
	/// measure drag distance from it.
	/// </summary>
	private Vector2 _mouseClickStartLevelPosition;
	
	/// <summary>
	/// Border grabbed by the last click on the level, or null when no border is being dragged. It
	/// stays set until resizeDone runs after the release.
	/// </summary>
	private LevelSizeBorder _draggingLevelSizeBorder;
	private bool _isDragging;
	private bool _canBeCompleted = true;
	
	public HeroPositioner heroPositioner;
	public HeroPositioner exitPortalPositioner;
	
	private Hero hero;
	
	/// <summary>
	/// Screen-space position of the level cursor. It starts at the screen centre and Update pushes
	/// it back inside a margin, scrolling the camera by the overshoot.
	/// </summary>
	private Vector2 _levelScreenPosition = new Vector2(Screen.width / 2f, Screen.height / 2f);
	private Vector2 _menuLeftScreenPosition = new Vector2(100, 100);
	/// <summary>
	/// Menu positions are clamped in Update to fixed pixel ranges (x 108–180 on the left, 1100–1172
	/// on the right, y 108–612 for both).
	/// </summary>
	private Vector2 _menuRightScreenPosition = new Vector2(Screen.width - 100, Screen.height - 100);
	
	private SceneManager _sceneManager;
	private PauseManager _pauseManager;
	private GameGUI _gameGUI;
	private CarryOverLevelData _carryOverLevelData;
	private GameManager _gameManager;
	
	/// <summary>
	/// Recomputed every Update from the active tool and what lies under the cursor; placement in
	/// the click handler and FixedUpdate is skipped while it is true.
	/// </summary>
	private bool _isForbidden;
	
	/// <summary>
	/// Zoom multiplier kept between 0.25 and 4. The camera receives seven times this value, so 1
	/// gives 7.
	/// </summary>
	private float _zoom;
	
	/// <summary>
	/// Tile budget for resizing: the maximum width is this divided by the current height, and the
	/// reverse for height. A height of 20 allows a width of up to 100.
	/// </summary>
	static float MAXNUMTILES = 2000;
	
	public ScreenshotCam screenshotCam;
	
	public CreatorMenuItem titleMenuItem;
	public CreatorMenuItem titleSubMenuItem;
	public CreatorMenuItem descriptionSubMenuItem;
	
	public Texture2D regularHeroForegroundTexture;
	
	private bool _isResizing;
	
	/// <summary>
	/// Stored as fields but not read by any method shown here.
	/// </summary>
	private int _resizeX;
	private int _resizeY;
	
	/// <summary>
	/// Wraps within 0 to 5 in changeSelection.
	/// </summary>
	private int _currentTileSelection;
	
	public Vector2 ttt;
	
	private Texture2D _tex2D;

	/// <summary>
	/// Caches the shared managers from ObjectPool, hands the editor cursor to every menu item so
	/// they share it, and sizes the level-size outline to the level's current dimensions.
	/// </summary>
	void Awake(){
		_level = GetComponent<UserGeneratedLevel>();
		
		_sceneManager = ObjectPool.sceneManager;
		_pauseManager = ObjectPool.pauseManager;
		_gameGUI = ObjectPool.gameGUI;
		_carryOverLevelData = ObjectPool.carryOverLevelData;
		_gameManager = ObjectPool.gameManager;
		
		_controls = _gameManager.controls;
		
		foreach(CreatorMenuItem item in menu.menuItems){
			item.cursor = cursor;
		}
		
		levelSizeCursor.SetDimensions(_level.levelWidth, _level.levelHeight);
	}
	/// <summary>
	/// Binds input and menu events, fits the camera bounds, then either restores editor state left
	/// behind by playTest or an environment change, or starts fresh centred on the level with the
	/// first tile and item sub-items active at zoom 1.
	/// </summary>
	void Start () {
		
		cursor.screenPositon = new Vector2(Screen.width / 2f, Screen.height / 2f);
		
		menu.Initialize(_level.levelData);
		
		// Name and description are copied from the loaded level data into both the level and the
		// editable text items, so the text fields start with the stored values.
		titleSubMenuItem.text = _level.levelName = _level.levelData.levelName;
		descriptionSubMenuItem.text = _level.description = _level.levelData.description;
		
		_controls.onButtonDown[(int)Controls.Id.ButtonClick] 		+= onHandleButtonClick;
		_controls.onButtonUp[(int)Controls.Id.ButtonClick] 			+= onHandleButtonClickRelease;
		_controls.onButtonDown[(int)Controls.Id.ButtonOk] 			+= onHandleButtonOk;
		
		_controls.onButtonDown[(int)Controls.Id.ButtonScrollLeft] 	+= onHandleButtonScrollLeft;
		_controls.onButtonDown[(int)Controls.Id.ButtonScrollRight] 	+= onHandleButtonScrollRight;
		_controls.onButtonDown[(int)Controls.Id.ButtonScrollUp] 	+= onHandleButtonScrollUp;
		_controls.onButtonDown[(int)Controls.Id.ButtonScrollDown] 	+= onHandleButtonScrollDown;
		
		_controls.onButtonDown[(int)Controls.Id.ButtonNextSelection] 	+= onHandleButtonChangeSelectionFw;
		_controls.onButtonDown[(int)Controls.Id.ButtonPrevSelection] 	+= onHandleButtonChangeSelectionBack;
		
		_controls.onButtonDown[(int)Controls.Id.ButtonZoomIn] 		+= onHandleButtonZoomIn;
		_controls.onButtonDown[(int)Controls.Id.ButtonZoomOut] 		+= onHandleButtonZoomOut;
		
		_controls.onButtonDown[(int)Controls.Id.ButtonShowLeftMenu] 	+= onHandleButtonShowLeftMenu;
		_controls.onButtonDown[(int)Controls.Id.ButtonShowRightMenu] 	+= onHandleButtonShowRightMenu;
		
		_controls.onButtonUp[(int)Controls.Id.ButtonShowLeftMenu] 		+= onHandleButtonShowMenuRelease;
		_controls.onButtonUp[(int)Controls.Id.ButtonShowRightMenu] 		+= onHandleButtonShowMenuRelease;
		
		menu.titleItem.OnSubItemChanged += handleOnSubItemChanged;
		
		titleSubMenuItem.OnTextChanged += handleOnTextChanged;
		descriptionSubMenuItem.OnTextChanged += handleOnTextChanged;
		
		updateBounds();
		
		// The state parameter is only present after this editor stored it before a scene change.
		// The stored indices must be valid positions in the menu lists, because they are used
		// directly as list indices.
		if(_carryOverLevelData.ContainsParameter("LevelCreatorState")){
			
			LevelCreatorState levelCreatorState = (LevelCreator.LevelCreatorState)_carryOverLevelData.GetParameter("LevelCreatorState");
			
			camFollowPoint.SetPosition(levelCreatorState.camFollowPointPosition);
			// Snapping puts the camera on the restored point at once instead of easing over from
			// its old position.
			gameCam.followCams[0].SnapToGoalPosition();
			
			menu.tileItem.Select(menu.tileItem.subItems[levelCreatorState.activatedTileSubItem]);
			menu.tileItem.ActivateSelectedItem();
			
			menu.itemItem.Select(menu.itemItem.subItems[levelCreatorState.activatedItemSubItem]);
			menu.itemItem.ActivateSelectedItem();
			
			menu.Select(menu.menuItems[levelCreatorState.activatedMenuItem]);
			
			_zoom = levelCreatorState.zoom;
			setZoom(_zoom);
			
			menu.ActivateSelectedItem();
			
			// Clearing the parameter means a later, unrelated load of the editor starts fresh
			// instead of reusing stale state.
			_carryOverLevelData.ClearParameter("LevelCreatorState");
			
		}else{
			
			camFollowPoint.SetPosition(new Vector2(_level.levelWidth / 2f, _level.levelHeight / 2f));
			gameCam.followCams[0].SnapToGoalPosition();
			
			menu.tileItem.Select(menu.tileItem.subItems[0]);
			menu.tileItem.ActivateSelectedItem();
			
			menu.itemItem.Select(menu.itemItem.subItems[0]);
			menu.itemItem.ActivateSelectedItem();
			
			menu.ActivateSelectedItem();
			
			_zoom = 1;
			setZoom(_zoom);
			
		}
		
		// Sets the play-test icon from the loaded flag; any later edit sets the flag back to
		// false.
		setCanBeCompleted(_level.levelData.canBeCompleted);
	}
	
	/// <summary>
	/// Removes the same handlers Start added. The controls object belongs to the game manager, so
	/// leaving them attached would keep calling into this destroyed component.
	/// </summary>
	void OnDestroy(){
		_controls.onButtonDown[(int)Controls.Id.ButtonClick] 		-= onHandleButtonClick;
		_controls.onButtonUp[(int)Controls.Id.ButtonClick] 			-= onHandleButtonClickRelease;
		
		_controls.onButtonDown[(int)Controls.Id.ButtonScrollLeft] 	-= onHandleButtonScrollLeft;
		_controls.onButtonDown[(int)Controls.Id.ButtonScrollRight] 	-= onHandleButtonScrollRight;
		_controls.onButtonDown[(int)Controls.Id.ButtonScrollUp] 	-= onHandleButtonScrollUp;
		_controls.onButtonDown[(int)Controls.Id.ButtonScrollDown] 	-= onHandleButtonScrollDown;
		
		_controls.onButtonDown[(int)Controls.Id.ButtonNextSelection] 	-= onHandleButtonChangeSelectionFw;
		_controls.onButtonDown[(int)Controls.Id.ButtonPrevSelection] 	-= onHandleButtonChangeSelectionBack;
		
		_controls.onButtonDown[(int)Controls.Id.ButtonZoomIn] 		-= onHandleButtonZoomIn;
		_controls.onButtonDown[(int)Controls.Id.ButtonZoomOut] 		-= onHandleButtonZoomOut;
		
		_controls.onButtonDown[(int)Controls.Id.ButtonShowLeftMenu] 	-= onHandleButtonShowLeftMenu;
		_controls.onButtonDown[(int)Controls.Id.ButtonShowRightMenu] 	-= onHandleButtonShowRightMenu;
		
		_controls.onButtonUp[(int)Controls.Id.ButtonShowLeftMenu] 		-= onHandleButtonShowMenuRelease;
		_controls.onButtonUp[(int)Controls.Id.ButtonShowRightMenu] 		-= onHandleButtonShowMenuRelease;
		
		menu.titleItem.OnSubItemChanged -= handleOnSubItemChanged;
		
		titleSubMenuItem.OnTextChanged -= handleOnTextChanged;
		descriptionSubMenuItem.OnTextChanged -= handleOnTextChanged;
	}

	/// <summary>
	/// Measures how many world units the game camera shows by projecting the screen corners at
	/// depth 10, then lets the camera travel half a view beyond each level edge so every edge can
	/// be centred. Example: a 16×9 unit view over a 40×20 level gives bounds (-8, -4.5, 56, 29).
	/// </summary>
	void updateBounds(){
		Vector3 bottomLeft = gameCam.camera.ScreenToWorldPoint(new Vector3(0, 0, 10));
		Vector3 topRight = gameCam.camera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 10));
		Vector3 sizeOffset = topRight - bottomLeft;
		
		gameCam.defaultFollowCam.camBounds[0].bounds = new Rect(-sizeOffset.x / 2, -sizeOffset.y / 2,
																		 _level.levelWidth + sizeOffset.x, _level.levelHeight  + sizeOffset.y);
		
		// The follow point is kept inside the camera bounds minus a pixel margin turned into world
		// units: 50 px on the left, right and top, and 150 px at the bottom. At 1280 px wide and
		// 16 units, 50 px is 0.625 units.
		Rect keepWithinRect = gameCam.defaultFollowCam.camBounds[0].bounds;
		keepWithinRect.xMin += sizeOffset.x * (50 / (float)Screen.width);
		keepWithinRect.yMin += sizeOffset.y * (150 / (float)Screen.height);
		keepWithinRect.xMax -= sizeOffset.x * (50 / (float)Screen.width);
		keepWithinRect.yMax -= sizeOffset.y * (50 / (float)Screen.height);
		
		camFollowPoint.keepWithinRect = keepWithinRect;
	}
	
	
	
	void onHandleButtonOk (Controller controller) {

	}
	
	void onHandleButtonShowLeftMenu(Controller controller){
		_shownMenu = LevelCreator.ShownMenu.Left;
	}
	
	void onHandleButtonShowRightMenu(Controller controller){
		_shownMenu = LevelCreator.ShownMenu.Right;
	}
	
	void onHandleButtonShowMenuRelease(Controller controller){
		_shownMenu = LevelCreator.ShownMenu.None;
	}
	
	/// <summary>
	/// Per-frame pipeline: route mouse movement to the right screen position, scroll the camera at
	/// the screen margins, blend the cursor position, then either update the resize preview or
	/// hit-test the GUI, and finally choose the cursor icon and forbidden flag for the active tool.
	/// </summary>
	void Update(){
		
		if(_pauseManager.isPaused())
			return;
		
		// Text input is switched on only while the title or description text item is active, so
		// key presses reach those fields.
		_gameManager.controlsTextInputEnabled = titleSubMenuItem.isActivated || descriptionSubMenuItem.isActivated;
		
		if(_controls.deltaMousePosition != Vector2.zero){
			if(_shownMenu == LevelCreator.ShownMenu.None){
				_levelScreenPosition += _controls.deltaMousePosition;
			}else if(_shownMenu == LevelCreator.ShownMenu.Left){
				_menuLeftScreenPosition += _controls.deltaMousePosition;
				_menuLeftScreenPosition = new Vector2(Mathf.Clamp(_menuLeftScreenPosition.x, 108, 180), Mathf.Clamp(_menuLeftScreenPosition.y, 108, 612));
			}else if(_shownMenu == LevelCreator.ShownMenu.Right){
				_menuRightScreenPosition += _controls.deltaMousePosition;
				_menuRightScreenPosition = new Vector2(Mathf.Clamp(_menuRightScreenPosition.x, 1100, 1172), Mathf.Clamp(_menuRightScreenPosition.y, 108, 612));
			}
		}
		
		// Edge scrolling: when the level cursor passes 50 px from the left or right or 20 px from
		// the top or bottom, it is pushed back and the camera moves by the same pixel amount.
		// Example: x = 30 gives delta 20, the cursor returns to 50 and the camera scrolls 20 px
		// left.
		if(_levelScreenPosition.x < 50){
			float delta = 50 - _levelScreenPosition.x;
			_levelScreenPosition += new Vector2(delta, 0);
			scroll(-delta, 0, true);
		}
		if(_levelScreenPosition.x > Screen.width - 50){
			float delta = (Screen.width - 50 - _levelScreenPosition.x);
			_levelScreenPosition += new Vector2(delta, 0);
			scroll(-delta, 0, true);
		}
		if(_levelScreenPosition.y < 20){
			float delta = (20 - _levelScreenPosition.y);
			_levelScreenPosition += new Vector2(0, delta);
			scroll(0, -delta, true);
		}
		if(_levelScreenPosition.y > Screen.height - 20){
			float delta = (Screen.height - 20 - _levelScreenPosition.y);
			_levelScreenPosition += new Vector2(0, delta);
			scroll(0, -delta, true);
		}
		
		Vector2 mousePosition = Vector2.zero;
		mousePosition += showLeftMenuPerc * _menuLeftScreenPosition;
		mousePosition += showRightMenuPerc * _menuRightScreenPosition;
		mousePosition += showNoMenuPerc * _levelScreenPosition;
		
		// This hit test runs only while no border is dragged. The same test runs again below with
		// the icon logic, and that second pass is the one that sets the menu flag and the menu
		// selection.
		if(_draggingLevelSizeBorder == null){
			
			Vector3 guiCursorPosition = guiCam.ScreenToWorldPoint(new Vector3(mousePosition.x, mousePosition.y, 10));
			Collider2D[] colliders = Physics2D.OverlapPointAll(guiCursorPosition);
			LevelSizeBorder hoveredLevelSizeBorder = null;
			CreatorMenuItem hoveredMenuItem = null;
			foreach(Collider2D collider in colliders){
				if(collider.GetComponent<LevelSizeBorder>() != null){
					_isOverDragBorders = true;
					hoveredLevelSizeBorder = collider.GetComponent<LevelSizeBorder>();
				}
				
				if(collider.GetComponent<CreatorMenuItem>() != null){
					hoveredMenuItem = collider.GetComponent<CreatorMenuItem>();
				}
			}
			
		}
		
		cursor.screenPositon = mousePosition;
		
		// Resize preview: only the outline changes here, and the level itself is resized on
		// release in resize(). The drag distance is the cursor's level position minus the click
		// start, clamped between the minimum size and the tile budget.
		if(_draggingLevelSizeBorder != null){
			
			if(_draggingLevelSizeBorder == levelSizeCursor.rightBorder){
				
				Vector2 mousePositionTest = cursor.screenPositon;
				Vector2 guiCursorPositionTest = cursor.ScreenToGUIPosition(mousePositionTest);
				Vector2 levelCursorPositionTest = cursor.GUIToLevelPosition(guiCursorPositionTest);
				float delta = levelCursorPositionTest.x - _mouseClickStartLevelPosition.x;

				int maxTilesWidth = Mathf.RoundToInt(MAXNUMTILES / _level.levelHeight);
				// Example: width 40, height 20 and a drag of +7.4 units give round(clamp(47.4,
				// min, 100)) = 47.
				float newLevelWidth = Mathf.RoundToInt(Mathf.Clamp(_level.levelWidth + delta, UserGeneratedLevel.MINLEVELWIDTH, maxTilesWidth));
			
				levelSizeCursor.SetDimensions(Mathf.RoundToInt(newLevelWidth), _level.levelHeight);
				
			}
			
			if(_draggingLevelSizeBorder == levelSizeCursor.topBorder){
				
				Vector2 mousePositionTest = cursor.screenPositon;
				Vector2 guiCursorPositionTest = cursor.ScreenToGUIPosition(mousePositionTest);
				Vector2 levelCursorPositionTest = cursor.GUIToLevelPosition(guiCursorPositionTest);
				float delta = levelCursorPositionTest.y - _mouseClickStartLevelPosition.y;
				
				int maxTilesHeight = Mathf.RoundToInt(MAXNUMTILES / _level.levelWidth);
				float newLevelHeight = Mathf.RoundToInt(Mathf.Clamp(_level.levelHeight + delta, UserGeneratedLevel.MINLEVELHEIGHT, maxTilesHeight));
				
				levelSizeCursor.SetDimensions(_level.levelWidth, Mathf.RoundToInt(newLevelHeight));
				
			}
			
			if(_draggingLevelSizeBorder == levelSizeCursor.leftBorder){
				
				Vector2 mousePositionTest = cursor.screenPositon;
				Vector2 guiCursorPositionTest = cursor.ScreenToGUIPosition(mousePositionTest);
				Vector2 levelCursorPositionTest = cursor.GUIToLevelPosition(guiCursorPositionTest);
				float delta = levelCursorPositionTest.x - _mouseClickStartLevelPosition.x;
				
				int maxTilesWidth = Mathf.RoundToInt(MAXNUMTILES / _level.levelHeight);
				// Dragging the left border to the right shrinks the level, so the delta is
				// subtracted. Example: width 40 and a drag of -5 give 45, and the outline is
				// offset by 45 - 40 = 5 so that its right edge stays in place.
				float newLevelWidth = Mathf.RoundToInt(Mathf.Clamp(_level.levelWidth - delta, UserGeneratedLevel.MINLEVELWIDTH, maxTilesWidth));
				
				levelSizeCursor.SetDimensions(Mathf.RoundToInt(newLevelWidth), _level.levelHeight);
				levelSizeCursor.SetOffset(Mathf.RoundToInt(newLevelWidth - _level.levelWidth), 0);
			}
			
			if(_draggingLevelSizeBorder == levelSizeCursor.bottomBorder){
				
				Vector2 mousePositionTest = cursor.screenPositon;
				Vector2 guiCursorPositionTest = cursor.ScreenToGUIPosition(mousePositionTest);
				Vector2 levelCursorPositionTest = cursor.GUIToLevelPosition(guiCursorPositionTest);
				float delta = levelCursorPositionTest.y - _mouseClickStartLevelPosition.y;
				
				int maxTilesHeight = Mathf.RoundToInt(MAXNUMTILES / _level.levelWidth);
				float newLevelHeight = Mathf.RoundToInt(Mathf.Clamp(_level.levelHeight - delta, UserGeneratedLevel.MINLEVELHEIGHT, maxTilesHeight));
				
				levelSizeCursor.SetDimensions(_level.levelWidth, Mathf.RoundToInt(newLevelHeight));
				levelSizeCursor.SetOffset(0, Mathf.RoundToInt(newLevelHeight - _level.levelHeight));
			}
			
		}else{
			
			// Both hover flags are reset every frame and then set again from whatever colliders
			// lie under the cursor. Until that happens, the last hovered state is kept.
			_isOverMenu = false;
			_isOverDragBorders = false;
			CreatorMenuItem hoveredMenuItem = null;
			
			Vector3 guiCursorPosition = guiCam.ScreenToWorldPoint(new Vector3(cursor.screenPositon.x, cursor.screenPositon.y, 10));
			Collider2D[] colliders = Physics2D.OverlapPointAll(guiCursorPosition);
			foreach(Collider2D collider in colliders){
				
				if(collider == menu.backgroundCollider){
					_isOverMenu = true;
				}
				if(collider.GetComponent<CreatorMenuItem>() != null){
					_isOverMenu = true;
				}
				
				if(collider.GetComponent<LevelSizeBorder>() != null){
					_isOverDragBorders = true;
					LevelSizeBorder hoveredLevelSizeBorder = collider.GetComponent<LevelSizeBorder>();
					if(hoveredLevelSizeBorder == levelSizeCursor.leftBorder || hoveredLevelSizeBorder == levelSizeCursor.rightBorder){
						cursor.SetIcon(Cursor.Icon.ResizeHorizontal);
					}
					if(hoveredLevelSizeBorder == levelSizeCursor.topBorder || hoveredLevelSizeBorder == levelSizeCursor.bottomBorder){
						cursor.SetIcon(Cursor.Icon.ResizeVertical);
					}
				}
				
				CreatorMenuItem menuItem = collider.GetComponent<CreatorMenuItem>();
				if(menuItem != null){
					hoveredMenuItem = menuItem;
				}
				
			}
			
			// Passes null when nothing in the menu is hovered, which clears the menu selection.
			menu.Select(hoveredMenuItem);
			
		}
		
		// The menu icon wins over everything else. Border hovering keeps the resize icon set in
		// the loop above, and only otherwise does the active tool decide.
		if(_isOverMenu){
			cursor.SetIcon(Cursor.Icon.Hand);
		}else if(!_isOverDragBorders){
			bool isOverItem = false;
			bool isOverTileA = false;
			bool isOverTileB = false;
			bool isOverHero = false;
			bool isOverExitPortal = false;
			
			// Turns the cursor's level position into a cell index by subtracting half a cell
			// before rounding, so positions such as 3.2 and 3.7 both map to cell 3.
			int levelX = Mathf.RoundToInt(cursor.levelPosition.x - 0.5f);
			int levelY = Mathf.RoundToInt(cursor.levelPosition.y - 0.5f);
			
			_isForbidden = false;
			
			if(itemsGenerator.GetItemAtPosition(levelX, levelY) != null){
				isOverItem = true;
			}
			
			if(terrainGeneratorA.HasTile(levelX, levelY) && terrainGeneratorA.GetTile(levelX, levelY).shape != TerrainTile.Shape.Empty){
				isOverTileA = true;
			}
			
			if(terrainGeneratorB.HasTile(levelX, levelY) && terrainGeneratorB.GetTile(levelX, levelY).shape != TerrainTile.Shape.Empty){
				isOverTileB = true;
			}
			
			// The hero counts as occupying the 3×3 cells around its position, so the cursor is
			// over the hero anywhere within one cell of it in both directions, and only while its
			// positioner is enabled.
			if(heroPositioner.x == levelX - 1 && heroPositioner.y == levelY - 1 ||
				heroPositioner.x == levelX - 1 && heroPositioner.y == levelY 	 ||
				heroPositioner.x == levelX - 1 && heroPositioner.y == levelY + 1 ||
				heroPositioner.x == levelX && heroPositioner.y == levelY - 1	 ||
				heroPositioner.x == levelX && heroPositioner.y == levelY	 	 ||
				heroPositioner.x == levelX && heroPositioner.y == levelY + 1	 ||
				heroPositioner.x == levelX + 1 && heroPositioner.y == levelY - 1 ||
				heroPositioner.x == levelX + 1 && heroPositioner.y == levelY	 ||
				heroPositioner.x == levelX + 1 && heroPositioner.y == levelY + 1){
				if(heroPositioner.enabled){
					isOverHero = true;
				}
			}
			
			if(exitPortalPositioner.x == levelX && exitPortalPositioner.y == levelY && exitPortalPositioner.enabled){
				isOverExitPortal = true;
			}
			
			// Hero placement needs the whole 3×3 block around the cursor to be free of items,
			// non-empty tiles on either layer and the exit portal, and the cell must lie between 1
			// and the level size minus 1.
			if(menu.GetActivatedItem() == menu.heroItem){
				bool objectHere = false;
				
				int extraBlockRange = 1;
				for(int y2 = levelY - extraBlockRange; y2 <= levelY + extraBlockRange; y2++){
					for(int x2 = levelX - extraBlockRange; x2 <= levelX + extraBlockRange; x2++){
						if(itemsGenerator.GetItemAtPosition(x2, y2) != null){
							objectHere = true;
						}
						if(terrainGeneratorA.HasTile(x2, y2) && terrainGeneratorA.GetTile(x2, y2).shape != TerrainTile.Shape.Empty){
							objectHere = true;
						}
						if(terrainGeneratorB.HasTile(x2, y2) && terrainGeneratorB.GetTile(x2, y2).shape != TerrainTile.Shape.Empty){
							objectHere = true;
						}
						if(exitPortalPositioner.x == x2 && exitPortalPositioner.y == y2){
							objectHere = true;
						}
					}
				}
				
				if(levelX < 1 || levelY < 1 || levelX > _level.levelWidth - 1 || levelY > _level.levelHeight - 1){
					objectHere = true;
				}
				
				if(!objectHere){
					cursor.SetIcon(Cursor.Icon.Draw);
				}else{
					_isForbidden = true;
					cursor.SetIcon(Cursor.Icon.Forbidden);
				}
			}else if(menu.GetActivatedItem() == menu.exitPortalItem){
				if(!isOverTileA && !isOverTileB && !isOverHero && !isOverItem){
					cursor.SetIcon(Cursor.Icon.Draw);
				}else{
					_isForbidden = true;
					cursor.SetIcon(Cursor.Icon.Forbidden);
				}
			}else if(menu.GetActivatedItem() == menu.itemItem){
				if(!isOverTileA && !isOverTileB && !isOverHero && !isOverExitPortal){
					cursor.SetIcon(Cursor.Icon.Draw);
				}else{
					_isForbidden = true;
					cursor.SetIcon(Cursor.Icon.Forbidden);
				}
			}else if(menu.GetActivatedItem() == menu.tileItem){
				if(!isOverItem && !isOverHero && !isOverExitPortal){
					cursor.SetIcon(Cursor.Icon.Draw);
				}else{
					_isForbidden = true;
					cursor.SetIcon(Cursor.Icon.Forbidden);
				}
			}else if(menu.GetActivatedItem() == menu.deleteItem){
				cursor.SetIcon(Cursor.Icon.Erase);
			}
			
			// Tools that do not edit the level show the plain pointer, and this overrides any icon
			// chosen above.
			if(menu.GetActivatedItem() == null ||
				menu.GetActivatedItem() == menu.playItem || 
				menu.GetActivatedItem() == menu.saveLevelItem || 
				menu.GetActivatedItem() == menu.titleItem){
				cursor.SetIcon(Cursor.Icon.Pointer);
			}
			
		}
		
	}
	
	/// <summary>
	/// On the menu, activates the selected item and starts play, title or save only when the
	/// activated item actually changed. On the level, either grabs a border under the cursor for
	/// resizing or, if none, places or erases with the active tool unless the forbidden flag from
	/// the last Update is set.
	/// </summary>
	void onHandleButtonClick (Controller controller) {
		
		if(_pauseManager.isPaused())
			return;
		
		if(_isOverMenu){
			CreatorMenuItem previousMenuItem = menu.GetActivatedItem();
			menu.ActivateSelectedItem();
			
			if(previousMenuItem != menu.GetActivatedItem()){
				
				if(menu.GetActivatedItem() == menu.playItem){
					playTest();
				}
				
				if(menu.GetActivatedItem() == menu.titleItem){
					setTitle();
				}
				
				if(menu.GetActivatedItem() == menu.saveLevelItem){
					saveLevel(controller);
				}
				
			}
			
		}
		
		// Activating a menu item does not change the menu flag, so this branch and the one above
		// never both run for one click.
		if(!_isOverMenu){
			_draggingLevelSizeBorder = null;
			Vector3 guiCursorPosition = guiCam.ScreenToWorldPoint(new Vector3(cursor.screenPositon.x, cursor.screenPositon.y, 10));
			Collider2D[] colliders = Physics2D.OverlapPointAll(guiCursorPosition);
			foreach(Collider2D collider in colliders){
				LevelSizeBorder levelSizeBorder = collider.GetComponent<LevelSizeBorder>();
				
				Vector2 mousePositionTest = cursor.screenPositon;
				Vector2 guiCursorPositionTest = cursor.ScreenToGUIPosition(mousePositionTest);
				Vector2 levelCursorPositionTest = cursor.GUIToLevelPosition(guiCursorPositionTest);

				// The start position is recorded only when some collider lies under the cursor; it
				// matters only when one of those colliders is a border.
				_mouseClickStartLevelPosition = levelCursorPositionTest;
				
				
				if(levelSizeBorder != null){
					_draggingLevelSizeBorder = levelSizeBorder;
				}
			}
			
			if(_draggingLevelSizeBorder == null){
				if(menu.GetActivatedItem() == menu.tileItem && !_isForbidden){
					addTile();
				}
				if(menu.GetActivatedItem() == menu.itemItem && !_isForbidden){
					addItem();
				}
				if(menu.GetActivatedItem() == menu.heroItem && !_isForbidden){
					addHero();
				}
				if(menu.GetActivatedItem() == menu.exitPortalItem && !_isForbidden){
					addExitPortal();
				}
				if(menu.GetActivatedItem() == menu.deleteItem){
					deleteItem();
				}
			}
		}
		
		
	}
	/// <summary>
	/// Releasing after a border grab marks the resize as pending. FixedUpdate then applies it once
	/// and clears both the border and the flag.
	/// </summary>
	void onHandleButtonClickRelease (Controller controller) {
		if(_draggingLevelSizeBorder != null && !_isResizing){
			_isResizing = true;
		}
		
		_isDragging = false;
	}
	
	/// <summary>
	/// While the click button is held, the active tool is applied again on every physics step,
	/// which lets the user paint tiles or erase by dragging. Placements that already happened are
	/// simply repeated.
	/// </summary>
	void FixedUpdate(){
		if(_controls.isPressed[(int)Controls.Id.ButtonClick]){
			if(_draggingLevelSizeBorder == null && !_isOverMenu){
				if(menu.GetActivatedItem() == menu.tileItem && !_isForbidden){
					addTile();
				}
				if(menu.GetActivatedItem() == menu.itemItem && !_isForbidden){
					addItem();
				}
				if(menu.GetActivatedItem() == menu.heroItem && !_isForbidden){
					addHero();
				}
				if(menu.GetActivatedItem() == menu.exitPortalItem && !_isForbidden){
					addExitPortal();
				}
				if(menu.GetActivatedItem() == menu.deleteItem){
					deleteItem();
				}
			}
		}
		// resize must run before resizeDone, because resize reads the dragged border that
		// resizeDone clears.
		if(_isResizing){
			resize();
			resizeDone();
		}
		if(_isDragging){
			Debug.Log("Scroll!!!");
			scroll(-_controls.deltaMousePosition.x * 0.5f, -_controls.deltaMousePosition.y * 0.5f, true);
		}
	}
	
	/// <summary>
	/// Applies the dragged border to the level using the same clamped size formula as the preview.
	/// Any resize marks the level as not yet completed. For left and bottom borders the content is
	/// shifted so that it stays fixed relative to the opposite edge.
	/// </summary>
	void resize(){
		
		setCanBeCompleted(false);
		
		if(_draggingLevelSizeBorder == levelSizeCursor.rightBorder){
				
			Vector2 mousePositionTest = cursor.screenPositon;
			Vector2 guiCursorPositionTest = cursor.ScreenToGUIPosition(mousePositionTest);
			Vector2 levelCursorPositionTest = cursor.GUIToLevelPosition(guiCursorPositionTest);
			int oldWidth = _level.levelWidth;
			float delta = levelCursorPositionTest.x - _mouseClickStartLevelPosition.x;

			int maxTilesWidth = Mathf.RoundToInt(MAXNUMTILES / _level.levelHeight);
			float newLevelWidth = Mathf.RoundToInt(Mathf.Clamp(_level.levelWidth + delta, UserGeneratedLevel.MINLEVELWIDTH, maxTilesWidth));
			_level.SetDimensions(Mathf.RoundToInt(newLevelWidth), _level.levelHeight);
			
			if(oldWidth != _level.levelWidth){
				// The crop flags name the changed side (right here, top, left and bottom below),
				// so content beyond the new edge is cropped only when the size really changed.
				_level.Crop(false, true, false, false);
			}
			
		}
		
		if(_draggingLevelSizeBorder == levelSizeCursor.topBorder){
				
			Vector2 mousePositionTest = cursor.screenPositon;
			Vector2 guiCursorPositionTest = cursor.ScreenToGUIPosition(mousePositionTest);
			Vector2 levelCursorPositionTest = cursor.GUIToLevelPosition(guiCursorPositionTest);
			int oldHeight = _level.levelHeight;
			float delta = levelCursorPositionTest.y - _mouseClickStartLevelPosition.y;
			
			int maxTilesHeight = Mathf.RoundToInt(MAXNUMTILES / _level.levelWidth);
			float newLevelHeight = Mathf.RoundToInt(Mathf.Clamp(_level.levelHeight + delta, UserGeneratedLevel.MINLEVELHEIGHT, maxTilesHeight));
			_level.SetDimensions(_level.levelWidth, Mathf.RoundToInt(newLevelHeight));
			
			if(oldHeight != _level.levelHeight){
				_level.Crop(false, false, true, false);
			}
			
		}
		
		if(_draggingLevelSizeBorder == levelSizeCursor.leftBorder){
			
			Vector2 mousePositionTest = cursor.screenPositon;
			Vector2 guiCursorPositionTest = cursor.ScreenToGUIPosition(mousePositionTest);
			Vector2 levelCursorPositionTest = cursor.GUIToLevelPosition(guiCursorPositionTest);
			int oldWidth = _level.levelWidth;
			float delta = levelCursorPositionTest.x - _mouseClickStartLevelPosition.x;
			
			int maxTilesWidth = Mathf.RoundToInt(MAXNUMTILES / _level.levelHeight);
			float newLevelWidth = Mathf.RoundToInt(Mathf.Clamp(_level.levelWidth - delta, UserGeneratedLevel.MINLEVELWIDTH, maxTilesWidth));
			
			// Dragging right shrinks the level: the content is shifted left by the size change
			// before the smaller size is set. Dragging left grows it: the size is set first and
			// the content then shifted right. In both cases the shift runs while the level has the
			// larger of the two widths.
			if(delta > 0){
				_level.Translate(Mathf.RoundToInt(newLevelWidth - _level.levelWidth), 0);
				_level.SetDimensions(Mathf.RoundToInt(newLevelWidth), _level.levelHeight);
			}else if(delta < 0){
				_level.SetDimensions(Mathf.RoundToInt(newLevelWidth), _level.levelHeight);
				_level.Translate(Mathf.RoundToInt(newLevelWidth - oldWidth), 0);
			}
			
			if(oldWidth != _level.levelWidth){
				_level.Crop(true, false, false, false);
			}
			
			// The camera follow point, the follow camera and both positioners move by the same
			// width change, so they stay over the same content. Example: growing from 40 to 45
			// shifts the hero x by 5.
			camFollowPoint.transform.position += new Vector3(Mathf.RoundToInt(_level.levelWidth - oldWidth), 0);
			_level.followCams[0].Translate(Mathf.RoundToInt(_level.levelWidth - oldWidth), 0);
			heroPositioner.x += Mathf.RoundToInt(_level.levelWidth - oldWidth);
			exitPortalPositioner.x += Mathf.RoundToInt(_level.levelWidth - oldWidth);
		}
		
		if(_draggingLevelSizeBorder == levelSizeCursor.bottomBorder){
			
			Vector2 mousePositionTest = cursor.screenPositon;
			Vector2 guiCursorPositionTest = cursor.ScreenToGUIPosition(mousePositionTest);
			Vector2 levelCursorPositionTest = cursor.GUIToLevelPosition(guiCursorPositionTest);
			int oldHeight = _level.levelHeight;
			float delta = levelCursorPositionTest.y - _mouseClickStartLevelPosition.y;
			
			int maxTilesHeight = Mathf.RoundToInt(MAXNUMTILES / _level.levelWidth);
			float newLevelHeight = Mathf.RoundToInt(Mathf.Clamp(_level.levelHeight - delta, UserGeneratedLevel.MINLEVELHEIGHT, maxTilesHeight));
			
			if(delta > 0){
				_level.Translate(0, Mathf.RoundToInt(newLevelHeight - _level.levelHeight));
				_level.SetDimensions(_level.levelWidth, Mathf.RoundToInt(newLevelHeight));
			}else if(delta < 0){
				_level.SetDimensions(_level.levelWidth, Mathf.RoundToInt(newLevelHeight));
				_level.Translate(0, Mathf.RoundToInt(newLevelHeight - oldHeight));
			}
			
			if(oldHeight != _level.levelHeight){
				_level.Crop(false, false, false, true);
			}
			
			camFollowPoint.transform.position += new Vector3(0, Mathf.RoundToInt(_level.levelHeight - oldHeight));
			_level.followCams[0].Translate(0, Mathf.RoundToInt(_level.levelHeight - oldHeight));
			heroPositioner.y += Mathf.RoundToInt(_level.levelHeight - oldHeight);
			exitPortalPositioner.y += Mathf.RoundToInt(_level.levelHeight - oldHeight);
			
		}
		
		// Once the level holds its new size, the preview offset is cleared and the outline matches
		// the level again.
		levelSizeCursor.SetDimensions(_level.levelWidth, _level.levelHeight);
		levelSizeCursor.SetOffset(0, 0);
		
		updateBounds();
		
		_level.background.Build(_level);
		
		// The follow camera is paused for half a second, and the follow point is re-set at its
		// shifted position so the camera settles there.
		_level.followCams[0].TemporarilyDisable(0.5f);
		camFollowPoint.SetPosition(new Vector2(camFollowPoint.transform.position.x, camFollowPoint.transform.position.y));
		
		
		// The hero needs a one-cell margin inside the level (x from 1 to width - 2), while the
		// portal only needs to be inside it. A positioner that falls outside after the resize is
		// disabled instead of moved.
		if(
			heroPositioner.x < 1 ||
			heroPositioner.y < 1 ||
			heroPositioner.x >= _level.levelWidth - 1 ||
			heroPositioner.y >= _level.levelHeight - 1
		){
			heroPositioner.Enable(false);
		}
		if(
			exitPortalPositioner.x < 0 ||
			exitPortalPositioner.y < 0 ||
			exitPortalPositioner.x >= _level.levelWidth ||
			exitPortalPositioner.y >= _level.levelHeight
		){
			exitPortalPositioner.Enable(false);
		}
		
	}
	void resizeDone(){
		_draggingLevelSizeBorder = null;
		_isResizing = false;
	}
	
	/// <summary>
	/// Button scrolling moves the follow point by one world unit per press; the screen-margin
	/// scrolling in Update works in pixels instead.
	/// </summary>
	void onHandleButtonScrollLeft (Controller controller) {
		scroll(-1, 0);
	}
	void onHandleButtonScrollRight (Controller controller) {
		scroll(1, 0);
	}
	void onHandleButtonScrollUp (Controller controller) {
		scroll(0, 1);
	}
	void onHandleButtonScrollDown (Controller controller) {
		scroll(0, -1);
	}
	
	void onHandleButtonChangeSelectionFw (Controller controller) {
		changeSelection(1);
	}
	void onHandleButtonChangeSelectionBack (Controller controller) {
		changeSelection(-1);
	}
	
	void onHandleButtonZoomIn(Controller controller){
		zoomIn();
	}
	void onHandleButtonZoomOut(Controller controller){
		zoomOut();
	}
	
	/// <summary>
	/// Places the selected tile shape on one terrain layer and adjusts the other layer's cell to
	/// fit. Sub-item names are matched by substring in a fixed order, so a later match replaces an
	/// earlier one, and Full is the fallback.
	/// </summary>
	void addTile(){
		setCanBeCompleted(false);
		
		TerrainTile.Shape shape = TerrainTile.Shape.Full;
		string subItemName = menu.tileItem.activatedSubItemName;
		if(subItemName.Contains("Full")){
			shape = TerrainTile.Shape.Full;
		}
		if(subItemName.Contains("TopSlopeUp")){
			shape = TerrainTile.Shape.TopSlopeUp;
		}
		if(subItemName.Contains("TopSlopeDown")){
			shape = TerrainTile.Shape.TopSlopeDown;
		}
		if(subItemName.Contains("BottomSlopeDown")){
			shape = TerrainTile.Shape.BottomSlopeDown;
		}
		if(subItemName.Contains("BottomSlopeUp")){
			shape = TerrainTile.Shape.BottomSlopeUp;
		}
		
		int levelX = Mathf.RoundToInt(cursor.levelPosition.x - 0.5f);
		int levelY = Mathf.RoundToInt(cursor.levelPosition.y - 0.5f);
		
		TerrainGenerator[] otherCanvases = new TerrainGenerator[]{};
		// Sub-items whose name contains "Tile1" draw on layer A; any other sub-item draws on layer
		// B. The other layer is then the one adjusted.
		if(subItemName.Contains("Tile1")){
			_level.AddTile(terrainGeneratorA, levelX, levelY, shape, true);
			otherCanvases = new TerrainGenerator[]{terrainGeneratorB};
		}else{
			_level.AddTile(terrainGeneratorB, levelX, levelY, shape, true);
			otherCanvases = new TerrainGenerator[]{terrainGeneratorA};
		}
		
		foreach(TerrainGenerator otherCanvas in otherCanvases){
			
			var tileShape = otherCanvas.GetTile(levelX, levelY).shape;
			// A full tile clears the other layer. A slope keeps only its mirrored partner: placing
			// TopSlopeUp over Full or BottomSlopeUp leaves BottomSlopeUp, and any other shape
			// becomes Empty.
			if(shape == TerrainTile.Shape.Full){
				tileShape = TerrainTile.Shape.Empty;
			}
			if(shape == TerrainTile.Shape.TopSlopeUp){
				if(tileShape == TerrainTile.Shape.Full || tileShape == TerrainTile.Shape.BottomSlopeUp){
					tileShape = TerrainTile.Shape.BottomSlopeUp;
				}else{
					tileShape = TerrainTile.Shape.Empty;
				}
			}
			if(shape == TerrainTile.Shape.TopSlopeDown){
				if(tileShape == TerrainTile.Shape.Full || tileShape == TerrainTile.Shape.BottomSlopeDown){
					tileShape = TerrainTile.Shape.BottomSlopeDown;
				}else{
					tileShape = TerrainTile.Shape.Empty;
				}
			}
			if(shape == TerrainTile.Shape.BottomSlopeDown){
				if(tileShape == TerrainTile.Shape.Full || tileShape == TerrainTile.Shape.TopSlopeDown){
					tileShape = TerrainTile.Shape.TopSlopeDown;
				}else{
					tileShape = TerrainTile.Shape.Empty;
				}
			}
			if(shape == TerrainTile.Shape.BottomSlopeUp){
				if(tileShape == TerrainTile.Shape.Full || tileShape == TerrainTile.Shape.TopSlopeUp){
					tileShape = TerrainTile.Shape.TopSlopeUp;
				}else{
					tileShape = TerrainTile.Shape.Empty;
				}
			}
			
			_level.AddTile(otherCanvas, levelX, levelY, tileShape, true);
		}
		
		// Items are reset after the terrain changes.
		itemsGenerator.ResetItems();
		
	}
	
	/// <summary>
	/// Water goes only into the water layer. Any other item is looked up by sub-item name and the
	/// current environment, and the terrain cells on both layers are emptied so the item does not
	/// sit inside a tile.
	/// </summary>
	void addItem(){
		
		setCanBeCompleted(false);
		
		string subItemName = menu.itemItem.activatedSubItemName;
		
		if(subItemName == "Water"){
			int levelX = Mathf.RoundToInt(cursor.levelPosition.x - 0.5f);
			int levelY = Mathf.RoundToInt(cursor.levelPosition.y - 0.5f);

			_level.AddTile(waterTerrainGenerator, levelX, levelY, TerrainTile.Shape.Full, true);
			
		}else{
			
			ItemsGenerator.ItemType itemType = ItemsGenerator.ItemType.Cake;
			itemType = itemsGenerator.itemNameToItemType(subItemName, _level.background.environment);
			
			int levelX = Mathf.RoundToInt(cursor.levelPosition.x - 0.5f);
			int levelY = Mathf.RoundToInt(cursor.levelPosition.y - 0.5f);
			
			itemsGenerator.AddItem(_level, levelX, levelY, itemType, true);
			
			_level.AddTile(terrainGeneratorA, levelX, levelY, TerrainTile.Shape.Empty, true);
			_level.AddTile(terrainGeneratorB, levelX, levelY, TerrainTile.Shape.Empty, true);
			
		}
		
	}
	
	/// <summary>
	/// Clears the target cell first, which also disables the hero if it was on that cell, then
	/// positions and enables the hero. Placement rules were already checked through the forbidden
	/// flag.
	/// </summary>
	void addHero(){
		setCanBeCompleted(false);
		
		deleteItem();
		
		int levelX = Mathf.RoundToInt(cursor.levelPosition.x - 0.5f);
		int levelY = Mathf.RoundToInt(cursor.levelPosition.y - 0.5f);
		
		heroPositioner.Position(levelX, levelY);
		heroPositioner.Enable(true);
		
	}
	void addExitPortal(){
		setCanBeCompleted(false);
		
		deleteItem();
		
		int levelX = Mathf.RoundToInt(cursor.levelPosition.x - 0.5f);
		int levelY = Mathf.RoundToInt(cursor.levelPosition.y - 0.5f);
		
		exitPortalPositioner.Position(levelX, levelY);
		exitPortalPositioner.Enable(true);
		
	}
	
	/// <summary>
	/// Empties one cell on every layer (item, both terrains and water) and disables the hero or
	/// portal when its anchor is exactly that cell. A hero anchored on a neighbouring cell is not
	/// removed.
	/// </summary>
	void deleteItem(){
		
		setCanBeCompleted(false);
		
			int levelX = Mathf.RoundToInt(cursor.levelPosition.x - 0.5f);
			int levelY = Mathf.RoundToInt(cursor.levelPosition.y - 0.5f);

			itemsGenerator.RemoveItem(_level, levelX, levelY);

			_level.AddTile(terrainGeneratorA, levelX, levelY, TerrainTile.Shape.Empty, true);
			_level.AddTile(terrainGeneratorB, levelX, levelY, TerrainTile.Shape.Empty, true);
			_level.AddTile(waterTerrainGenerator, levelX, levelY, TerrainTile.Shape.Empty, true);
		
		
		if(heroPositioner.x == levelX && heroPositioner.y == levelY){
			heroPositioner.Enable(false);
		}
		if(exitPortalPositioner.x == levelX && exitPortalPositioner.y == levelY){
			exitPortalPositioner.Enable(false);
		}
	}
	
	/// <summary>
	/// With screen positions, the follow point is moved by a pixel offset: it is projected to the
	/// screen, offset, and projected back at its own depth, so the distance in world units depends
	/// on the zoom. Otherwise hor and ver are world units.
	/// </summary>
	void scroll(float hor, float ver, bool useScreenPosition = false){
		
		if(useScreenPosition){
			Vector3 screenPos = gameCam.camera.WorldToScreenPoint(new Vector3(camFollowPoint.transform.position.x, camFollowPoint.transform.position.y, 10));
			screenPos += new Vector3(hor, ver, 0);
			Vector3 worldPos = gameCam.camera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, camFollowPoint.transform.position.z));
			
			camFollowPoint.SetPosition(new Vector2(worldPos.x, worldPos.y));
		}else{
			camFollowPoint.SetPosition(new Vector2(camFollowPoint.transform.position.x + hor, camFollowPoint.transform.position.y + ver));
		}
		
		gameCam.defaultFollowCam.SnapToGoalPosition();
	}
	void zoomIn(){
		zoom(0.5f);
	}
	void zoomOut(){
		zoom(2);
	}
	
	void setZoom(float zoom, float tweenTime = 0){
		_level.gameCam.SetZoom(7f * zoom, tweenTime);
	}
	
	/// <summary>
	/// Zooms about the cursor, keeping the level point under it in place. The cursor's offset from
	/// the view centre is rescaled by the zoom ratio, and the follow point is tweened by the
	/// difference over 0.5 s. Example: zoom 1 → 0.5 with offset (4, 2) moves the point by (2, 1).
	/// </summary>
	void zoom(float zoomFactor){
		Vector2 dist = cursor.levelPosition - cursor.ScreenToLevelPosition(new Vector2(Screen.width / 2f, Screen.height / 2f));
		Vector2 distFactorized = dist / _zoom;
		_zoom *= zoomFactor;
		
		// At a clamp limit the zoom stays unchanged, the offset is not rescaled and the camera
		// does not move.
		_zoom = Mathf.Clamp(_zoom, 0.25f, 4);
		
		distFactorized *= _zoom;
		
		setZoom(_zoom, 0.5f);
		
		Vector2 tweenTo = camFollowPoint.GetPosition() + dist - distFactorized;
		// The tween drives the follow point's position properties, and its update callback snaps
		// the follow camera each step so the view tracks the tween without lag.
		HOTween.To(camFollowPoint, 0.5f, new TweenParms().Prop("positionX", tweenTo.x).Prop("positionY", tweenTo.y).Ease(EaseType.EaseInOutQuad).OnUpdate(gameCam.defaultFollowCam.SnapToGoalPosition));
	}
	
	void changeSelection(int change){
		
		// Each call moves the selection by at most one step and wraps at the ends: 5 + 1 gives 0
		// and 0 - 1 gives 5.
		change = Mathf.Clamp(change, -1, 1);
		
		_currentTileSelection += change;
		if(_currentTileSelection < 0){
			_currentTileSelection = 5;
		}
		if(_currentTileSelection > 5){
			_currentTileSelection = 0;
		}
		
	}
	
	public enum ShownMenu{
		None = 0,
		Left = 1,
		Right = 2
	}
	
	/// <summary>
	/// Keeps the local flag and the level data in step and switches the play button sprite, which
	/// shows the "Ok" sprite only while the level counts as completable.
	/// </summary>
	void setCanBeCompleted(bool canBeCompleted){
		_canBeCompleted = canBeCompleted;
		_level.levelData.canBeCompleted = _canBeCompleted;
		if(_canBeCompleted){
			menu.playItem.sprite.SetSprite("PlayTestOk");
		}else{
			menu.playItem.sprite.SetSprite("PlayTest");
		}
	}
	
	/// <summary>
	/// Stores the editor state first so that Start can restore it, then generates level data marked
	/// as a play test and loads the user-level scene with it through the "LevelData" carry-over
	/// parameter.
	/// </summary>
	void playTest(){
		
		createLevelCreatorState();
		
		_level.levelName = titleSubMenuItem.text;
		_level.description = descriptionSubMenuItem.text;
		
		LevelData levelDataTemp = _level.GenerateLevelData();
		
		levelDataTemp.playTesting = true;
		_level.levelData.canBeCompleted = _canBeCompleted;
		
		_carryOverLevelData.SetParameter("LevelData", levelDataTemp);
		
		_sceneManager.TransitionToLevel(_sceneManager.GetUserLevelIndex(), SceneManager.TransitionEffect.FadeToBlack);
	}
	
	void setTitle(){
		Debug.Log("set title...");
	}
	
	/// <summary>
	/// Only on the Steam platform. A level without a local file name gets the current UTC tick
	/// count as a name, which is stored in the level data so later saves reuse the same folder. The
	/// serialised level data is written, the metadata file is read and updated (or created as an
	/// empty object), and a preview image is then captured.
	/// </summary>
	void saveLevel(Controller controller){
		if(tinyAPI.Platform.host == tinyAPI.Platform.Steam){
			_level.levelName = titleSubMenuItem.text;
			_level.description = descriptionSubMenuItem.text;
			
			string fileName = _level.levelData.localFileName;
			if(fileName == string.Empty){
				fileName = System.DateTime.UtcNow.Ticks.ToString();
				_level.levelData.localFileName = fileName;
				
			}
			
			string folderPath = Path.Combine("ugl", fileName);
			
			LevelData levelDataTemp = _level.GenerateLevelData();
			
			string levelDataSer = LevelData.ConvertToJSON(_level.levelData);
			PlatformTools.SteamCloudWriteBytes(Path.Combine(folderPath, "ld"), System.Text.Encoding.UTF8.GetBytes(levelDataSer));
			
			
			SimpleJSON.JSONNode levelDataMeta;
			
			byte[] buffer = PlatformTools.SteamCloudReadBytes(Path.Combine(folderPath, "m"));
			
			// A missing metadata file (null buffer) starts a new empty JSON object, and existing
			// metadata is parsed so that keys not set below are kept.
			if(buffer == null){
				levelDataMeta = SimpleJSON.JSON.Parse("{}");
			}else{
				levelDataMeta = SimpleJSON.JSON.Parse(System.Text.Encoding.UTF8.GetString(buffer));
			}
			
			levelDataMeta["t"] = _level.levelData.levelName;
			levelDataMeta["f"] = fileName;
			levelDataMeta["a"] = Steamworks.SteamUser.GetSteamID().m_SteamID.ToString();
			levelDataMeta["d"] = _level.levelData.description;
			levelDataMeta["p"] = false.ToString();
			levelDataMeta["cbc"] = _level.levelData.canBeCompleted.ToString();

			
			buffer = System.Text.Encoding.UTF8.GetBytes(levelDataMeta.ToString());
			PlatformTools.SteamCloudWriteBytes(Path.Combine(folderPath, "m"), buffer);
			
			
			StartCoroutine(createPreviewImage(fileName, controller));
		}
	}
	
	/// <summary>
	/// Coroutine: waits for the end of the frame so the screenshot camera has rendered, copies its
	/// render texture into a new texture, encodes it to JPEG across frames until the encoder is
	/// done, writes the bytes next to the level files, then opens the user-levels menu on that
	/// folder.
	/// </summary>
	System.Collections.IEnumerator createPreviewImage(string fileName, Controller controller){
		if(tinyAPI.Platform.host == tinyAPI.Platform.Steam){
			
			screenshotCam.foregroundQuad.material.mainTexture = regularHeroForegroundTexture;
			
			yield return new WaitForEndOfFrame();
			
			// ReadPixels copies from the active render texture, so it is set to the screenshot
			// target just for the read and reset to null afterwards.
			RenderTexture.active = screenshotCam.renderTexture;
			_tex2D = new Texture2D(screenshotCam.renderTexture.width, screenshotCam.renderTexture.height);
			_tex2D.ReadPixels(new Rect(0, 0, screenshotCam.renderTexture.width, screenshotCam.renderTexture.height), 0, 0);
			_tex2D.Apply();
			RenderTexture.active = null;
			
			yield return new WaitForEndOfFrame();
			
			JPGEncoder jpgEncoder = new JPGEncoder(_tex2D, 50);
			
			while(!jpgEncoder.isDone){
				yield return null;
			}
			
			
			PlatformTools.SteamCloudWriteBytes("ugl/" + fileName + "/pv", jpgEncoder.GetBytes());
			
			_gameGUI.userGeneratedLevelsMenu.ShowInitialFolderName(controller, MenuOption.Action.ShowMyLevels, fileName);
		}
	}
	
	/// <summary>
	/// A sub-item of the title menu picks the environment by name substring; later matches replace
	/// earlier ones. A real change regenerates the level data into the carry-over parameters,
	/// stores the editor state and restarts the level so that it is rebuilt with the new
	/// environment.
	/// </summary>
	void handleOnSubItemChanged(CreatorMenuItem menuItem, CreatorMenuItem subItem){
		if(menuItem == menu.titleItem){
			
			LevelData.Environment oldEnvironment = _level.background.environment;
			
			if(subItem.name.Contains("Forest")){
				_level.background.environment = LevelData.Environment.Forest;
			}
			if(subItem.name.Contains("Snow")){
				_level.background.environment = LevelData.Environment.Snow;
			}
			if(subItem.name.Contains("Cave")){
				_level.background.environment = LevelData.Environment.Cave;
			}
			if(subItem.name.Contains("Cake")){
				_level.background.environment = LevelData.Environment.Cake;
			}
			if(subItem.name.Contains("Spaceship")){
				_level.background.environment = LevelData.Environment.Spaceship;
			}
			if(subItem.name.Contains("Lair")){
				_level.background.environment = LevelData.Environment.Lair;
			}
			if(subItem.name.Contains("Guts")){
				_level.background.environment = LevelData.Environment.Guts;
			}
			if(subItem.name.Contains("Final")){
				_level.background.environment = LevelData.Environment.Final;
			}
			
			if(_level.background.environment != oldEnvironment){
				_level.levelName = titleSubMenuItem.text;
				_level.description = descriptionSubMenuItem.text;
				LevelData levelDataTemp = _level.GenerateLevelData();
				
				_carryOverLevelData.SetParameter("LevelData", levelDataTemp);
				
				createLevelCreatorState();
				_level.Restart();
			}
			
		}
	}
	
	/// <summary>
	/// The settings icon shows its "Ok" sprite only when both the title and the description are
	/// non-empty.
	/// </summary>
	void handleOnTextChanged(){
		if(titleSubMenuItem.text == string.Empty || descriptionSubMenuItem.text == string.Empty){
			titleMenuItem.sprite.SetSprite("Settings");
		}else{
			titleMenuItem.sprite.SetSprite("SettingsOk");
		}
	}
	
	/// <summary>
	/// Snapshot of the camera position, zoom and menu choices (as list indices) carried across a
	/// scene reload through the carry-over parameters and read back in Start.
	/// </summary>
	public class LevelCreatorState{
		public Vector2 camFollowPointPosition;
		public int activatedTileSubItem;
		public int activatedItemSubItem;
		public int activatedMenuItem;
		public float zoom;
	}
	
	/// <summary>
	/// Records the menu choices as list indices. An item not found in its list gives -1, which
	/// Start would then use as an index.
	/// </summary>
	void createLevelCreatorState(){
		LevelCreatorState levelCreatorState = new LevelCreatorState();
		
		levelCreatorState.camFollowPointPosition = new Vector2(camFollowPoint.transform.position.x, camFollowPoint.transform.position.y);
		levelCreatorState.activatedTileSubItem = menu.tileItem.subItems.IndexOf(menu.tileItem.activatedSubItem);
		levelCreatorState.activatedItemSubItem = menu.itemItem.subItems.IndexOf(menu.itemItem.activatedSubItem);
		levelCreatorState.activatedMenuItem = menu.menuItems.IndexOf(menu.GetActivatedItem());
		
		levelCreatorState.zoom = _zoom;
		
		_carryOverLevelData.SetParameter("LevelCreatorState", levelCreatorState);
		
	}
	
}
