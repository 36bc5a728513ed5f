/*
 * Builds a playable or editable grid level from a LevelData record and writes the level back into
 * one. Awake takes the record carried over from the previous scene and sizes every layer; in play
 * mode it pads the grid with a two-tile border. It then decodes each packed tile into two hidden
 * shape layers and a water layer, and mirrors these into two visible layers. GenerateLevelData
 * packs them the other way. In play mode, safe spots are found automatically, and their number
 * decides how death is handled and where missing entrance or exit points go. Entering the exit
 * portal shows a rating menu and then returns to the hub.
 */
using UnityEngine;
using System.Collections.Generic;
using Steamworks;
using System;
using System.Linq;
using Holoville.HOTween;

public class UserGeneratedLevel : Level {

    /// <summary>
    /// Hidden shape layers A and B. They are deactivated in Awake and read back by AddTile and
    /// GenerateLevelData; the Visible generators below are what gets drawn.
    /// </summary>
    public TerrainGenerator terrainGeneratorA;
    public TerrainGenerator terrainGeneratorB;
    public TerrainGenerator waterTerrainGenerator;
    public TerrainGenerator terrainGeneratorAVisible;
    public TerrainGenerator terrainGeneratorBVisible;
    public EntranceExitPoint entranceExitPointPrefab;
    public SafeAreaBounds safeAreaBounds;
    public HeroPositioner heroPositioner;
    public HeroPositioner exitPortalPositioner;
    public EntranceExitPoint entrancePoint;
    public EntranceExitPoint exitPoint;
    public UserLevelBackground background;
    public tk2dTextMesh authorTextMesh, titleTextMesh;
    public CamFollowPoint initialCamFollowPoint;

    private int _levelWidth, _levelHeight;
    private string _levelName;
    private string _description;
    private bool _heroEnteredPortal;

    private LevelData _levelData;

    public static int MINLEVELWIDTH = 29;
    public static int MINLEVELHEIGHT = 18;

    public bool playThisLevel = true;
    /// <summary>
    /// Empty tiles added on every side in play mode, so editor coordinates are shifted by this
    /// amount.
    /// </summary>
    private int _playThisLevelBorder = 2;

    public string levelName {
        set {
            _levelName = value;
        }
    }

    public string description {
        set {
            _description = value;
        }
    }

    public int levelWidth {
        get {
            return _levelWidth;
        }
    }
    
    public int levelHeight {
        get {
            return _levelHeight;
        }
    }

    public LevelData levelData {
        get {
            return _levelData;
        }
    }

    /// <summary>
    /// Setup order matters: dimensions are set first so item and tile indices fit the grid. Items
    /// and tiles come next, and the entrance and exit points plus camera bounds come last.
    /// </summary>
    protected override void Awake() {
        
        base.Awake();

        _gameGUI = ObjectPool.gameGUI;
        
        _levelData = new LevelData();
        // When nothing was carried over, the empty LevelData built above keeps its defaults.
        LevelData carriedOverLevelData = (LevelData)_carryOverLevelData.GetParameter("LevelData");
        if (carriedOverLevelData != null) {
            _levelData = carriedOverLevelData;
        }

        if (titleTextMesh != null) {
            titleTextMesh.text = _levelData.levelName;
        }
        if (authorTextMesh != null) {
            authorTextMesh.text = SteamFriends.GetFriendPersonaName(new CSteamID(_levelData.steamAuthorId));
        }

        // In play mode the border is added before clamping to the minimum. For example, a 20x10
        // level gives max(29, 24) = 29 by max(18, 14) = 18. Any surplus from the minimum lies
        // right of and above the level, because tiles are only offset by the border.
        if (playThisLevel) {
            SetDimensions(Mathf.Max(MINLEVELWIDTH, _levelData.levelWidth + 2 * _playThisLevelBorder), Mathf.Max(MINLEVELHEIGHT, levelData.levelHeight + 2 * _playThisLevelBorder));
        }
        else {
            SetDimensions(Mathf.Max(MINLEVELWIDTH, _levelData.levelWidth),Mathf.Max(MINLEVELHEIGHT, levelData.levelHeight));
        }
        
        // Picks the two visible tile sets from the environment. An environment not listed here
        // leaves the generators' current tile types.
        background.environment = _levelData.environment;
        if (_levelData.environment == LevelData.Environment.Grass) {
            terrainGeneratorAVisible.SetTileType(TerrainGenerator.TileType.Grass);
            terrainGeneratorBVisible.SetTileType(TerrainGenerator.TileType.Rocks);
        }
        if (_levelData.environment == LevelData.Environment.Snow) {
            terrainGeneratorAVisible.SetTileType(TerrainGenerator.TileType.Snow);
            terrainGeneratorBVisible.SetTileType(TerrainGenerator.TileType.SnowRocks);
        }
        if (_levelData.environment == LevelData.Environment.Cave) {
            terrainGeneratorAVisible.SetTileType(TerrainGenerator.TileType.Cave);
            terrainGeneratorBVisible.SetTileType(TerrainGenerator.TileType.Rocks);
        }
        if (_levelData.environment == LevelData.Environment.Cake) {
            terrainGeneratorAVisible.SetTileType(TerrainGenerator.TileType.Caketown);
            terrainGeneratorBVisible.SetTileType(TerrainGenerator.TileType.Choco);
        }
        if (_levelData.environment == LevelData.Environment.Spaceship) {
            terrainGeneratorAVisible.SetTileType(TerrainGenerator.TileType.SpaceShip);
            terrainGeneratorBVisible.SetTileType(TerrainGenerator.TileType.SpaceShipShade);
        }
        if (_levelData.environment == LevelData.Environment.Lair) {
            terrainGeneratorAVisible.SetTileType(TerrainGenerator.TileType.Lair);
            terrainGeneratorBVisible.SetTileType(TerrainGenerator.TileType.Lair);
        }
        if (_levelData.environment == LevelData.Environment.Guts) {
            terrainGeneratorAVisible.SetTileType(TerrainGenerator.TileType.Guts);
            terrainGeneratorBVisible.SetTileType(TerrainGenerator.TileType.GutsRocks);
        }
        if (_levelData.environment == LevelData.Environment.Final) {
            terrainGeneratorAVisible.SetTileType(TerrainGenerator.TileType.Final);
            terrainGeneratorBVisible.SetTileType(TerrainGenerator.TileType.Bricks);
        }

        for (int i = 0; i < _levelData.items.Count; i++) {
            int itemX = _levelData.items[i].x;
            int itemY = _levelData.items[i].y;
            
            // Items are shifted by the same border as the tiles so they stay on their terrain.
            if (playThisLevel) {
                itemX += _playThisLevelBorder;
                itemY += _playThisLevelBorder;
            }

            itemsGenerator.AddItem (this, itemX, itemY, itemsGenerator.itemNameToItemType (_levelData.items [i].itemName, _levelData.environment), false);
        }

        List<int> map = new List<int>();

        if (playThisLevel) {
            terrainGeneratorA.SetDimensions(_levelWidth, _levelHeight);
            terrainGeneratorAVisible.SetDimensions(_levelWidth, _levelHeight);
            terrainGeneratorB.SetDimensions(_levelWidth, _levelHeight);
            terrainGeneratorBVisible.SetDimensions(_levelWidth, _levelHeight);
            itemsGenerator.SetDimensions(_levelWidth, _levelHeight, 1, this);
            // Zero-filled padded grid sized to the enlarged dimensions. Source rows are copied in
            // row-major order at a (2, 2) offset, so the source tiles must hold at least
            // levelWidth*levelHeight entries or the indexer throws.
            map = new List<int> (new int[_levelWidth * _levelHeight]);
            for (int i = 0; i < map.Count; i++) map [i] = 0;
            int count = 0;
            for (int row = 0; row < _levelData.levelHeight; row++) {
                for (int col = 0; col < _levelData.levelWidth; col++) {
                    int tileValue = _levelData.tiles[count];
                    map[TerrainGenerator.GetTileIndex(col + _playThisLevelBorder, row + _playThisLevelBorder, _levelWidth)] = tileValue;
                    count++;
                }
            }
        }
        else {
            // In edit mode the stored tiles are used as-is, one per cell of the current grid.
            map = new List<int>(_levelData.tiles);
        }

        for (int i = 0; i < map.Count; i++) {
            var shapeA = TerrainTile.Shape.Empty;
            var shapeB = TerrainTile.Shape.Empty;
            var waterShape = TerrainTile.Shape.Empty;
            // Each cell packs three layers into decimal digits: the ones digit is layer A, the
            // tens digit is layer B and the hundreds digit is water. Padding to five characters
            // lets fixed positions be read. For example, 121 becomes "00121", which gives A Full,
            // B TopSlopeUp and water Full. Digits 0 and 6 to 9 leave the shape Empty.
            string mapDigit = map[i].ToString("00000"); 

            int digit4 = int.Parse(mapDigit.Substring(4, 1));
            if (digit4 == 1) {
                shapeA = TerrainTile.Shape.Full;
            }
            if (digit4 == 2) {
                shapeA = TerrainTile.Shape.TopSlopeUp;
            }
            if (digit4 == 3) {
                shapeA = TerrainTile.Shape.TopSlopeDown;
            }
            if (digit4 == 4) {
                shapeA = TerrainTile.Shape.BottomSlopeDown;
            }
            if (digit4 == 5) {
                shapeA = TerrainTile.Shape.BottomSlopeUp;
            }

            int digit3 = int.Parse(mapDigit.Substring(3, 1));
            if (digit3 == 1) {
                shapeB = TerrainTile.Shape.Full;
            }
            if (digit3 == 2) {
                shapeB = TerrainTile.Shape.TopSlopeUp;
            }
            if (digit3 == 3) {
                shapeB = TerrainTile.Shape.TopSlopeDown;
            }
            if (digit3 == 4) {
                shapeB = TerrainTile.Shape.BottomSlopeDown;
            }
            if (digit3 == 5) {
                shapeB = TerrainTile.Shape.BottomSlopeUp;
            }

            int digit2 = int.Parse(mapDigit.Substring(2, 1));
            if (digit2 == 1) {
                waterShape = TerrainTile.Shape.Full;
            }
            // Tiles are added with buildNow false, so each generator builds later rather than once
            // per cell.
            AddTile(terrainGeneratorA, i, shapeA, false);
            AddTile(terrainGeneratorB, i, shapeB, false);
            AddTile(waterTerrainGenerator, i, waterShape, false);
			terrainGeneratorA.gameObject.SetActive(false);
            terrainGeneratorB.gameObject.SetActive(false);
		}

        // The positioners get the unshifted editor coordinates, while the entrance and exit points
        // below get border-shifted coordinates.
        if (heroPositioner != null) {
            heroPositioner.Position(_levelData.heroData.x, _levelData.heroData.y);
            heroPositioner.Enable(_levelData.heroData.enabled);
        }
        if (exitPortalPositioner != null) {
            exitPortalPositioner.Position(_levelData.exitPortalData.x, _levelData.exitPortalData.y);
            exitPortalPositioner.Enable(_levelData.exitPortalData.enabled);
        }

        if (playThisLevel) {

            if (_levelData.heroData.enabled) {
                // Adding 0.5 centres the point in its tile. For example, a hero at (3, 4) ends up
                // at (5.5, 6.5).
                entrancePoint.transform.position = new Vector3(_levelData.heroData.x + _playThisLevelBorder + 0.5f, _levelData.heroData.y + _playThisLevelBorder + 0.5f, entrancePoint.transform.position.z);
            }
            else {
                // A placeholder at the origin. handleOnInitializeSafeSpotsDone moves it once safe
                // spots are known.
                entrancePoint.transform.position = new Vector3(0, 0, entrancePoint.transform.position.z);
            }
            if (_levelData.exitPortalData.enabled) {
                exitPoint.transform.position = new Vector3(_levelData.exitPortalData.x + 0.5f + _playThisLevelBorder, _levelData.exitPortalData.y + 0.5f + _playThisLevelBorder, exitPoint.transform.position.z);
            }
            else {
                exitPoint.transform.position = new Vector3(_levelWidth, _levelHeight, exitPoint.transform.position.z);
            }

            // While playtesting, leaving through the exit goes back to the level creator.
            if (_levelData.playTesting) {
                exitPoint.levelToLoad = EntranceExitPoint.LevelToLoad.LevelCreator;
            }
            
            // Expects at least two CamBounds components on the follow camera. The first keeps the
            // view inside the two-tile border: a width of 29 gives x from 2 to 27. The second is a
            // strip 50 units tall above the level top that follows only horizontally.
            CamBounds[] camBounds = gameCam.defaultFollowCam.GetComponents<CamBounds>();
            camBounds[0].bounds = new Rect(2f, 2f, _levelWidth - 4f, _levelHeight - 4f);
            camBounds[0].followHorizontal = true;
            camBounds[0].followVertical = true;
            camBounds[0].clampBottom = camBounds[0].clampTop = camBounds[0].clampLeft = camBounds[0].clampRight = true;
            camBounds[1].bounds = new Rect(2f, _levelHeight - 2, _levelWidth - 4f, 50);
            camBounds[1].followHorizontal = true;
            camBounds[1].followVertical = false;
            camBounds[1].clampBottom = camBounds[0].clampTop = camBounds[0].clampLeft = camBounds[0].clampRight = true;
        
        }
    }

    /// <summary>
    /// Coordinates outside the generator's grid are silently ignored. Otherwise they become a
    /// row-major index: x 3, y 2 and width 29 give 3 + 2*29 = 61.
    /// </summary>
    public void AddTile(TerrainGenerator terrainGenerator, int x, int y, TerrainTile.Shape shape, bool buildNow) {
        if (x < 0 || x >= terrainGenerator.width || y < 0 || y >= terrainGenerator.height) 
            return;
        int tileIndex = x + y * terrainGenerator.width;
        AddTile(terrainGenerator, tileIndex, shape, buildNow);
    }

    /// <summary>
    /// After updating the given generator, reads layers A and B at the same index so that the
    /// visible layers reflect both. Because of this, A and B must already share dimensions.
    /// </summary>
    public void AddTile(TerrainGenerator terrainGenerator, int tileIndex, TerrainTile.Shape shape, bool buildNow) {
        terrainGenerator.AddTile(this, tileIndex, shape, buildNow);
        
        TerrainTile.Shape tileSides = terrainGeneratorA.GetTile(tileIndex).shape;
        TerrainTile.Shape tileTopBottom = terrainGeneratorB.GetTile(tileIndex).shape;

        //its space stuff:
        if (_levelData.environment == LevelData.Environment.Spaceship) {

            // Spaceship tiles are drawn from the combination of both layers. With B empty, the
            // visible A layer shows A's shape. With only A empty, both visible layers are Full.
            // For opposite slope pairs, visible A is Full and visible B is Empty. Any other
            // pairing leaves the visible tiles unchanged by this call.
            if (tileTopBottom == TerrainTile.Shape.Empty) {
                terrainGeneratorAVisible.AddTile(this, tileIndex, tileSides, buildNow);
                terrainGeneratorBVisible.AddTile(this, tileIndex, TerrainTile.Shape.Empty, buildNow);
            }
            else if (tileSides == TerrainTile.Shape.Empty) {
                terrainGeneratorAVisible.AddTile(this, tileIndex, TerrainTile.Shape.Full, buildNow);
                terrainGeneratorBVisible.AddTile(this, tileIndex, TerrainTile.Shape.Full, buildNow);
            }
            else {
                if (tileSides == TerrainTile.Shape.TopSlopeUp && tileTopBottom == TerrainTile.Shape.BottomSlopeUp) {
                    terrainGeneratorAVisible.AddTile(this, tileIndex, TerrainTile.Shape.Full, buildNow);
                    terrainGeneratorBVisible.AddTile(this, tileIndex, TerrainTile.Shape.Empty, buildNow);
                }
                if (tileSides == TerrainTile.Shape.TopSlopeDown && tileTopBottom == TerrainTile.Shape.BottomSlopeDown) {
                    terrainGeneratorAVisible.AddTile(this, tileIndex, TerrainTile.Shape.Full, buildNow);
                    terrainGeneratorBVisible.AddTile(this, tileIndex, TerrainTile.Shape.Empty, buildNow);
                }
                if (tileSides == TerrainTile.Shape.BottomSlopeUp && tileTopBottom == TerrainTile.Shape.TopSlopeUp) {
                    terrainGeneratorAVisible.AddTile(this, tileIndex, TerrainTile.Shape.Full, buildNow);
                    terrainGeneratorBVisible.AddTile(this, tileIndex, TerrainTile.Shape.Empty, buildNow);
                }
                if (tileSides == TerrainTile.Shape.BottomSlopeDown && tileTopBottom == TerrainTile.Shape.TopSlopeDown) {
                    terrainGeneratorAVisible.AddTile(this, tileIndex, TerrainTile.Shape.Full, buildNow);
                    terrainGeneratorBVisible.AddTile(this, tileIndex, TerrainTile.Shape.Empty, buildNow);
                }
            }
        }
        else {
            // Outside the spaceship environment each hidden layer is copied to its own visible
            // layer. Water tiles are not mirrored.
            if (terrainGenerator == terrainGeneratorA) {
                terrainGeneratorAVisible.AddTile(this, tileIndex, shape, buildNow);
            }
            if (terrainGenerator == terrainGeneratorB) {
                terrainGeneratorBVisible.AddTile(this, tileIndex, shape, buildNow);
            }
        }
    }

    /// <summary>
    /// Resizes every layer together so that shared indices line up. The safe area reaches one tile
    /// past each edge and 50 above the top: 29x18 gives Rect(-1, -1, 31, 70).
    /// </summary>
    public void SetDimensions(int width, int height) {
        _levelWidth = width;
        _levelHeight = height;
        terrainGeneratorA.SetDimensions (_levelWidth, _levelHeight);
        terrainGeneratorB.SetDimensions (_levelWidth, _levelHeight);
        terrainGeneratorAVisible.SetDimensions (_levelWidth, _levelHeight);
        terrainGeneratorBVisible.SetDimensions (_levelWidth, _levelHeight);
        waterTerrainGenerator.SetDimensions (_levelWidth, _levelHeight);
        itemsGenerator.SetDimensions (_levelWidth, _levelHeight, 1, this);
        safeAreaBounds.bounds = new Rect (-1f, -1f, _levelWidth + 2f, _levelHeight + 2f + 50);
    }

    /// <summary>
    /// Shifts every tile layer and the items by the same offset, keeping them aligned.
    /// </summary>
    public void Translate(int translateX, int translateY) {
        terrainGeneratorA.Translate(translateX, translateY, true);
        terrainGeneratorB.Translate(translateX, translateY, true);
        terrainGeneratorAVisible.Translate (translateX, translateY, true);
        terrainGeneratorBVisible.Translate (translateX, translateY, true);
        waterTerrainGenerator.Translate(translateX, translateY, true);
        itemsGenerator.Translate (translateX, translateY, true);
    }

    /// <summary>
    /// Crops the tile layers only; the items generator is not passed here.
    /// </summary>
    public void Crop(bool cropLeft = false, bool cropRight = false, bool cropTop = false, bool cropBottom = false) {
        terrainGeneratorA.Crop (this, cropLeft, cropRight, cropTop, cropBottom);
        terrainGeneratorAVisible.Crop(this, cropLeft, cropRight, cropTop, cropBottom);
        terrainGeneratorB.Crop (this, cropLeft, cropRight, cropTop, cropBottom);
        terrainGeneratorBVisible.Crop(this, cropLeft, cropRight, cropTop, cropBottom);
        waterTerrainGenerator.Crop (this, cropLeft, cropRight, cropTop, cropBottom);
    }

    /// <summary>
    /// The portal only exists after the base spawn, so the completion handler is attached
    /// afterwards.
    /// </summary>
    public override void SpawnPortals() {
        base.SpawnPortals();
        if (exitPoint != null && exitPoint.portal != null) exitPoint.portal.onHeroEnterPortalDone += handleHeroEnterPortalDone;
    }

    /// <summary>
    /// Reuses the loaded record when there is one, so fields not set here, such as playTesting and
    /// canBeCompleted, survive. The author is always set to the current Steam user.
    /// </summary>
    public LevelData GenerateLevelData() {
        LevelData data;
        if (_levelData == null) {
            data = new LevelData();
        }
        else {
            data = _levelData;
        }

        data.levelName =  _levelName;
        data.description =  _description;
        data.steamAuthorId =  SteamUser.GetSteamID().m_SteamID;

        data.levelWidth = _levelWidth;
        data.levelHeight = _levelHeight;
        data.environment = background.environment;
        data.heroData = new LevelData.HeroData(Hero.HeroType.RegularGuy, heroPositioner.x, heroPositioner.y, heroPositioner.enabled);
        data.exitPortalData = new LevelData.ExitPortalData(exitPortalPositioner.x, exitPortalPositioner.y, exitPortalPositioner.enabled);

        data.items = new List<LevelData.ItemData>();
        for (int i = 0; i < itemsGenerator.itemData.Count; i++) {
            // Item types are stored as names, so they reload through itemNameToItemType.
            data.items.Add(new LevelData.ItemData(itemsGenerator.itemTypeToItemName(itemsGenerator.itemData[i].itemType), itemsGenerator.itemData[i].x, itemsGenerator.itemData[i].y));
        }

        data.tiles = new List<int>();
        // The inverse of the digit decoding in Awake. For example, A TopSlopeDown (3), B Full (10)
        // and water (100) give 113. Assumes each layer holds levelWidth*levelHeight tiles.
        for (int i = 0; i < _levelWidth * _levelHeight; i++) {
            int tile = 0;
            
            TerrainTile tileA = terrainGeneratorA.tiles[i];
            if (tileA.shape == TerrainTile.Shape.Full)
                tile += 1;
            if (tileA.shape == TerrainTile.Shape.TopSlopeUp)
                tile += 2;
            if (tileA.shape == TerrainTile.Shape.TopSlopeDown)
                tile += 3;
            if (tileA.shape == TerrainTile.Shape.BottomSlopeDown)
                tile += 4;
            if (tileA.shape == TerrainTile.Shape.BottomSlopeUp)
                tile += 5;

            TerrainTile tileB = terrainGeneratorB.tiles[i];
            if (tileB.shape == TerrainTile.Shape.Full)
                tile += 10;
            if (tileB.shape == TerrainTile.Shape.TopSlopeUp)
                tile += 20;
            if (tileB.shape == TerrainTile.Shape.TopSlopeDown)
                tile += 30;
            if (tileB.shape == TerrainTile.Shape.BottomSlopeDown)
                tile += 40;
            if (tileB.shape == TerrainTile.Shape.BottomSlopeUp)
                tile += 50;

            TerrainTile tileC = waterTerrainGenerator.tiles[i];
            if (tileC.shape == TerrainTile.Shape.Full)
                tile += 100;

            data.tiles.Add(tile);
        }

        // Stores the result so later calls and the rating menu see the same record.
        _levelData = data;

        return data;
    }

    /// <summary>
    /// The background is built before the base class sets up terrain and items.
    /// </summary>
    protected override void initializeTerrainsAndItems () {
        background.Build (this);
        base.initializeTerrainsAndItems ();
    }
    
    /// <summary>
    /// In play mode safe spots are first generated automatically; the base initialisation runs only
    /// once that coroutine reports completion.
    /// </summary>
    protected override void initializeSafeSpots (SafeSpotsGenerator safeSpotsGenerator) {
        
        if (playThisLevel) {
            createSafeSpots ();
        }
        else {
            base.initializeSafeSpots (safeSpotsGenerator);
        }
    }

    private void createSafeSpots () {
        safeSpotsGenerator.onSetAutomaticallyComplete += handleOnSetAutomaticallySafeSpotsDone;
        // Runs on the scene manager, so the result arrives asynchronously through the event
        // subscribed above.
        _sceneManager.StartCoroutine (safeSpotsGenerator.SetSafeSpotsAutomatically (this, true));
    }
    
    void handleOnSetAutomaticallySafeSpotsDone (SafeSpotsGenerator safeSpotsGenerator) {
        base.initializeSafeSpots (safeSpotsGenerator);
    }
    
    protected override void handleOnInitializeSafeSpotsDone (SafeSpotsGenerator safeSpotsGenerator) {
        // More than three safe spots allow restarting on death; three or fewer make death exit the
        // level.
        bool safe = safeSpotsGenerator.safeSpots.Count > 3;
        dieAction = safe ? DieAction.Restart : DieAction.Exit;

        if (playThisLevel) {
            if (!_levelData.heroData.enabled) { 
                if (safe) {
                    // With no hero placed, the entrance goes one tile above the safe spot closest
                    // to the bottom-left corner. The initial camera target follows it.
                    SafeSpot safeSpot = safeSpotsGenerator.FindClosestSafeSpot (new Vector2(0, 0), Level.ScreenRotation.Rotate0, SafeSpotsGenerator.SafeSpotData.SafeSpotGroup.Default);
                    entrancePoint.transform.position = new Vector3 (safeSpot.x + 0.5f, safeSpot.y + 0.5f + 1, entrancePoint.transform.position.z);
                    if (initialCamFollowPoint != null) {
                        initialCamFollowPoint.transform.position = new Vector3(entrancePoint.transform.position.x, entrancePoint.transform.position.y, initialCamFollowPoint.transform.position.z);
                    }
                }
                else {
                    // Without enough safe spots, the entrance goes above the top of the level at x
                    // 2.5. The camera target is set four tiles lower, at levelHeight - 1.5.
                    entrancePoint.transform.position = new Vector3(0.5f + _playThisLevelBorder, _levelHeight + 0.5f + 2, entrancePoint.transform.position.z);
                    if (initialCamFollowPoint != null) {
                        initialCamFollowPoint.transform.position = new Vector3(entrancePoint.transform.position.x, _levelHeight + 0.5f - 2, initialCamFollowPoint.transform.position.z);
                    }
                }
            }
            if (!_levelData.exitPortalData.enabled) {
                if (safe) {
                    // With no exit placed, it goes one tile above the safe spot closest to the
                    // top-right corner, or otherwise above the top edge at width - 2.5.
                    SafeSpot safeSpot = safeSpotsGenerator.FindClosestSafeSpot (new Vector2(_levelWidth, _levelHeight), Level.ScreenRotation.Rotate0, SafeSpotsGenerator.SafeSpotData.SafeSpotGroup.Default);
                    exitPoint.transform.position = new Vector3(safeSpot.x + 0.5f, safeSpot.y + 0.5f + 1, exitPoint.transform.position.z);
                }
                else {
                    exitPoint.transform.position = new Vector3(_levelWidth - 0.5f - 1 * _playThisLevelBorder, _levelHeight + 0.5f + 2, exitPoint.transform.position.z);
                }
            }
        }

        // Runs after the points are moved, so the base class sees their final positions.
        base.handleOnInitializeSafeSpotsDone (safeSpotsGenerator);
    }

    public override void HeroCompletedLevel (Hero hero) {
        base.HeroCompletedLevel (hero);
        // Marks the level as completable. GenerateLevelData keeps this flag because it reuses the
        // same record.
        if (playThisLevel) _levelData.canBeCompleted = true;
    }

    public void handleHeroEnterPortalDone(Hero hero) {
        // The flag makes sure the menu and the hub transition are scheduled only once, even if the
        // event fires again.
        if (!_heroEnteredPortal) {
            // The menu appears after 1.5 seconds and the hub transition at 3 seconds. The player
            // is passed through the delayer's argument array.
            new CallDelayer().DelayCall(showMenu, 1.5f, UpdateType.Update, hero.player);
            new CallDelayer().DelayCall(gotoHub, 3f, UpdateType.Update);
            _heroEnteredPortal = true;
        }
    }

    void showMenu (object[] objects) {
        Player player = (Player)objects[0];
        // Keyboard mode is chosen if any joined player uses keyboard and mouse.
        bool usingKeyboard = false;
        if (_playerManager.joinedPlayers != null) {
            for (int i = 0; i < _playerManager.joinedPlayers.Count; i++) {
                if (_playerManager.joinedPlayers[i].controller.controllerType == Controller.ControllerType.KeyboardAndMouse) {
                    usingKeyboard = true;
                }
            }
        }
        _gameGUI.rateLevelMenu.Show(player, _levelData, usingKeyboard);
    }

    void gotoHub () {
        _sceneManager.TransitionToLevel(_sceneManager.GetHubLevelIndex(), SceneManager.TransitionEffect.FadeToBlack);
    }

    /// <summary>
    /// Adds nothing to the base restart.
    /// </summary>
    public override void Restart () {
        base.Restart ();
    }
}
