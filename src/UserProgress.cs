/*
 * Keeps one user's game progress for each level order: which completable levels are finished and
 * which hats are collected, plus three running stat totals. It persists them to Steam cloud
 * storage on Steam and to PlayerPrefs elsewhere. UserProgress.Initialize loads the stats first,
 * then loads each level order's UserProgressData one at a time through a shared queue; failed
 * steps are retried after a delay and draw on one shared retry budget. Saving walks the same
 * stats-then-orders chain and ends with a single PlayerPrefs flush. Awake must run before
 * Initialize or Save. When the Story order has no current Steam save, UserProgressData rebuilds
 * its lists from a marker-prefixed save stored under a separate name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// One instance per user: the stats key always includes the user id, and off Steam and Xbox One the
/// per-order data keys include it too, so several users can share one PlayerPrefs store.
/// </summary>
public class UserProgress {

    public delegate void UserProgressConditionalEventDelegate(User user, bool success);
    public delegate void UserProgressEventDelegate(User user);
    /// <summary>
    /// achievementData and hero may be null: the bulk unlock path passes nulls when it marks levels
    /// completed.
    /// </summary>
    public delegate void UserProgressLevelCompletedEventDelegate(User user, Player player, Hero hero, string levelName, UserAchievement.LevelAchievementData achievementData);

    /// <summary>
    /// Raised from initializeDone once each Initialize run ends, with the final success flag;
    /// saveOnInitialized subscribes to it only for the duration of one pending save.
    /// </summary>
    public event UserProgressConditionalEventDelegate onInitialized;
    public event UserProgressConditionalEventDelegate onSaved;
    /// <summary>
    /// Raised at the end of every updateGameProgress, after all three progress values have been
    /// recomputed.
    /// </summary>
    public event UserProgressEventDelegate onUpdated;
    public event UserProgressLevelCompletedEventDelegate onLevelCompleted;

    /// <summary>
    /// The two weights add up to 1, so with both fractions in 0..1 the weighted gameProgress stays
    /// in 0..1; e.g. all levels done and half the hats gives 1 * 0.8 + 0.5 * 0.2 = 0.9.
    /// </summary>
    const float               COMPLETED_LEVELS_WEIGHT            = 0.8f;
    const float               COLLECTED_HATS_WEIGHT              = 0.2f;
    const float               INITIALIZE_RETRY_DELAY             = 1f;
    /// <summary>
    /// The budget is reset once per Initialize and shared by the stats load and every level order's
    /// load, so five failures in total end initialization, not five per step.
    /// </summary>
    const int                 INITIALIZE_RETRY_COUNT             = 5;
    const float               SAVE_RETRY_DELAY                   = 1f;
    /// <summary>
    /// Same sharing as the load budget: one count per save covers the stats write and every level
    /// order's write.
    /// </summary>
    const int                 SAVE_RETRY_COUNT                   = 5;

    LevelOrderManager         _levelOrderManager;
    SceneManager              _sceneManager;
    User                      _user;
    /// <summary>
    /// At most one entry per level order, because getProgressData is the only place that adds and
    /// it searches first; clearData replaces the list with an empty one.
    /// </summary>
    List<UserProgressData>    _progressData;
    List<UserAchievement>     _achievements;
    /// <summary>
    /// Captured from the current level order in Awake; later changes are recomputed into
    /// gameProgress only when they happen in this order.
    /// </summary>
    LevelOrderManager.LevelOrder _levelOrderForGameProgress;
    /// <summary>
    /// Achievements are only updated while the current level order still equals this value captured
    /// in Awake.
    /// </summary>
    LevelOrderManager.LevelOrder _levelOrderForAchievements;
    float                     _gameProgress;
    float                     _levelsProgress;
    float                     _hatsProgress;
    int                       _totalTimeTravels;
    int                       _totalLivesUsed;
    float                     _totalBeamFuelUsed;
    string                    _floatStatsKey            =  "floatStats";
    /// <summary>
    /// Stat snapshot in fixed slots: 0 is time travels, 1 is lives used, 2 is beam fuel; getStats
    /// and setStats must agree on this order.
    /// </summary>
    float[]                   _floatStats;
    /// <summary>
    /// Work list for both the load and the save chain: each step dequeues one level order, waits
    /// for that order's completion event, then continues with the next.
    /// </summary>
    Queue<LevelOrderManager.LevelOrder> _levelOrderQueue;
    /// <summary>
    /// Holds pending retry calls; initializeDone, saveDone and Reset cancel it so that no queued
    /// retry fires after the chain has finished.
    /// </summary>
    CallDelayer               _callDelayer;
    bool                      _isInitialized;
    /// <summary>
    /// Lets Initialize ignore repeated calls while a load is under way, and lets initializeDone
    /// ignore a completion that arrives after Reset.
    /// </summary>
    bool                      _isInitializing;
    /// <summary>
    /// While set, saveAll drops further save requests instead of queuing them; saveDone clears it.
    /// </summary>
    bool                      _isSaving;
    int                       _initializeRetriesLeft;
    int                       _saveRetriesLeft;

    /// <summary>
    /// Only the user, achievements and stats key are set here; the managers, the queue, the
    /// delayer, the data list and the stat array are created in Awake.
    /// </summary>
    public UserProgress(User user) {
        
        // Each achievement receives every level update, in this list order, via
        // unlockAchievements.
        _achievements = new List<UserAchievement>() {
            new SpeedrunAchievement(),
            new SteedrunAchievement(),
            new GreedrunAchievement(),
            new MmyesIndeedrunAchievement(),
            new DinorunAchievement(),
            new HatersGonnaHateAchievement()
        };

        _floatStatsKey            = "floatStats";
        _user              = user;
        // Example: a user whose id is 42 gets the key "floatStats-42".
        _floatStatsKey            = _floatStatsKey + "-" + user.id;

    }

    public User user {
        get {
            return _user;
        }
    }

    public float gameProgress {
        get {
            return _gameProgress;
        }
    }

    public float levelsProgress {
        get {
            return _levelsProgress;
        }
    }

    public float hatsProgress {
        get {
            return _hatsProgress;
        }
    }

    public int totalTimeTravels {
        get {
            return _totalTimeTravels;
        } set {
            // The total is persisted only at the next save, when setStats copies it into the stat
            // array.
            _totalTimeTravels = value;
        }
    }

    public int totalLivesUsed {
        get {
            return _totalLivesUsed;
        } set {
            _totalLivesUsed = value;
        }
    }

    public float totalBeamFuelUsed {
        get {
            return _totalBeamFuelUsed;
        } set {
            _totalBeamFuelUsed = value;
        }
    }

    public bool isInitialized {
        get {
            return _isInitialized;
        }
    }

    /// <summary>
    /// Must run before Initialize, Save or any query, since the queue, the delayer and the empty
    /// _progressData and _floatStats are created here.
    /// </summary>
    public void Awake() {

        _levelOrderManager = ObjectPool.levelOrderManager;
        _sceneManager = ObjectPool.sceneManager;
        _levelOrderForGameProgress   = _levelOrderManager.levelOrder;
        _levelOrderForAchievements  = _levelOrderManager.levelOrder;
        _levelOrderQueue = new Queue<LevelOrderManager.LevelOrder>();
        _callDelayer = new CallDelayer();

        // Initialize state and data
        Reset();

    }

    /// <summary>
    /// Cancels any pending retry, so no delayed Load or Save runs against this object after
    /// destruction.
    /// </summary>
    public void OnDestroy() {
        Reset();
    }

    /// <summary>
    /// Drops every UserProgressData object, so later lookups create fresh empty ones; setStats then
    /// copies the zeroed totals, so the next stats save writes zeros.
    /// </summary>
    void clearData() {
        _progressData          = new List<UserProgressData>();
        _gameProgress          = 0f;
        _levelsProgress        = 0f;
        _hatsProgress          = 0f;
        _totalLivesUsed        = 0;
        _totalTimeTravels      = 0;
        _totalBeamFuelUsed     = 0;
        setStats();
    }

    /// <summary>
    /// An index past the end of the stored array reads as 0; e.g. a stored array of length 2 gives
    /// getStat(2) == 0, so beam fuel stays unchanged.
    /// </summary>
    float getStat(int key) {
        return _floatStats.Length > key ? _floatStats[key] : 0;
    }

    /// <summary>
    /// Totals are zero after Reset, so a load right after it yields the stored values; the int
    /// casts truncate the counts that were stored as floats.
    /// </summary>
    void getStats() {
        //add all the stats together to get score across all worlds
        _totalTimeTravels += (int)getStat(0);
        _totalLivesUsed += (int)getStat(1);
        _totalBeamFuelUsed  += getStat(2);
    }


    void setStats() {
        // A new array is built on each call, so the snapshot reflects the totals at the moment of
        // the save.
        _floatStats = new float[] {_totalTimeTravels, _totalLivesUsed, _totalBeamFuelUsed };
    }

    /// <summary>
    /// Never returns null: a missing order gets a new empty entry that is added to _progressData.
    /// Even a read such as HatCollected can therefore add an order that the next save will write.
    /// </summary>
    UserProgressData getProgressData(LevelOrderManager.LevelOrder levelOrder) {
        
        UserProgressData progressData = null;

        for (int i = 0; i < _progressData.Count; i++) {
            
            if (_progressData[i].levelOrder == levelOrder) {
                progressData = _progressData[i];
                break;
            }

        }

        if (progressData == null) {

            progressData = new UserProgressData(levelOrder, _levelOrderManager, this, _sceneManager);
            _progressData.Add(progressData);

        }

        return progressData;

    }

    /// <summary>
    /// On success the chain moves on to the next queued order. On failure the same object's Load is
    /// retried after a delay. Once the shared budget is spent, initialization ends as failed and
    /// the remaining queued orders stay unloaded.
    /// </summary>
    void handleLoadProgressComplete(UserProgressData progressData, bool success) {
        // The handler is removed on each result and added back only for a retry, so each Load
        // reports here once.
        progressData.onLoadCompleted -= handleLoadProgressComplete;
        if (success) {
            loadProgress();
        } else if (_initializeRetriesLeft > 0) {
            Debug.LogWarning("Failed to load progress data for " + progressData.levelOrder.ToString() + ". Will retry...");
            progressData.onLoadCompleted += handleLoadProgressComplete;
            _callDelayer.DelayCall(progressData.Load, INITIALIZE_RETRY_DELAY);
            _initializeRetriesLeft--;
        } else {
            Debug.LogError("Failed to load progress data for " + progressData.levelOrder.ToString() + ". Giving up...");
            initializeDone(false);
        }
    }

    /// <summary>
    /// Loads run strictly one after another: each Load reports back through
    /// handleLoadProgressComplete, which calls this method again. A guest has an empty queue, so it
    /// goes straight to initializeDone(true).
    /// </summary>
    void loadProgress() {

        if (_levelOrderQueue.Count > 0) {
            LevelOrderManager.LevelOrder levelOrder = _levelOrderQueue.Dequeue();
            UserProgressData progressData = getProgressData(levelOrder);
            progressData.onLoadCompleted += handleLoadProgressComplete;
            progressData.Load();
            return;
        }

        // at this point, we've loaded our user progress data
        initializeDone(true);        
    }

    /// <summary>
    /// The stats merge happens before any level order is loaded; a retry repeats only the stats
    /// read, not the whole Initialize.
    /// </summary>
    void handleLoadStatsComplete(bool success) {
     
        if (success) {
            getStats();
            loadProgress();
        } else if (_initializeRetriesLeft > 0) {
            Debug.LogWarning("Load stats failed. Will retry...");
            _callDelayer.DelayCall(loadStats, INITIALIZE_RETRY_DELAY);
            _initializeRetriesLeft--;
        } else {
            Debug.LogError("Load stats failed. Giving up...");
            initializeDone(false);
        }     
        
    }

    /// <summary>
    /// Guests read nothing and succeed at once. On Steam, a missing file (null data) keeps the
    /// zeroed array from clearData and still counts as success, while an uninitialized Steam counts
    /// as failure. Elsewhere, an exception while parsing the PlayerPrefs string counts as failure
    /// and is retried.
    /// </summary>
    void loadStats() {

        if (_user.isGuest) {
            handleLoadStatsComplete(true);
        } else if (tinyAPI.Platform.host == tinyAPI.Platform.XboxOne) {
            return;
        } else if (tinyAPI.Platform.target == tinyAPI.Platform.Steam) {
            if (SteamManager.Initialized) {
                byte[] data = PlatformTools.SteamCloudReadBytes(_floatStatsKey);
                if (data != null) {
                    _floatStats = ArraySerializer.BytesToFloatArray(data);
                }
                handleLoadStatsComplete(true);
            }
            else {
                handleLoadStatsComplete(false);
            }
        } else {
            bool success = true;
            try {
                _floatStats = ArraySerializer.StringToFloatArray(PlayerPrefs.GetString(_floatStatsKey));
            } catch {
                success = false;
            }    
            handleLoadStatsComplete(success);
        }

    }

    /// <summary>
    /// Starts the chain stats, then each level order, then initializeDone; the guard stops a second
    /// load from adding the stats onto totals that are already loaded.
    /// </summary>
    void loadAll() {

        if (_isInitialized) {
            Debug.LogWarning("Trying to load progress data while already initialized. Ignoring...");
            return;
        }

        loadStats();
    }

    /// <summary>
    /// Mirrors the load handler: the subscription is removed on each result and added back only for
    /// a retry, so each Save reports here once.
    /// </summary>
    void handleSaveProgressComplete(UserProgressData progressData, bool success) {
      
        progressData.onSaveCompleted -= handleSaveProgressComplete;

        if (success) {
            saveProgress();
        } else if (_saveRetriesLeft > 0) {
            Debug.LogWarning("Failed to save progress data for " + progressData.levelOrder.ToString() + ". Will retry...");
            progressData.onSaveCompleted += handleSaveProgressComplete;
            _callDelayer.DelayCall(progressData.Save, SAVE_RETRY_DELAY);
            _saveRetriesLeft--;
        } else {
            Debug.LogError("Failed to save progress data for " + progressData.levelOrder.ToString() + ". Giving up...");
            saveDone(false);
        }
        
    }

    /// <summary>
    /// Each save reports back through handleSaveProgressComplete, which calls this method again.
    /// Once the queue is empty, one PlayerPrefs.Save flushes every key that saveStats and the data
    /// objects set with SetString. Steam writes happen immediately, so no flush is needed there.
    /// </summary>
    void saveProgress() {

        if (_levelOrderQueue.Count > 0) {
            LevelOrderManager.LevelOrder levelOrder = _levelOrderQueue.Dequeue();
            UserProgressData progressData = getProgressData(levelOrder);
            progressData.onSaveCompleted += handleSaveProgressComplete;
            progressData.Save();
            return;
        }

        bool success = true;

        if (tinyAPI.Platform.host != tinyAPI.Platform.XboxOne && tinyAPI.Platform.target != tinyAPI.Platform.Steam) {
            // PlayerPrefs is not cached within platform SDK
            // and must be saved to persist data between executions
            try {
                PlayerPrefs.Save();
            } catch {
                Debug.LogError("Failed to save playerprefs!");
                success = false;
            }
        }

        saveDone(success);

    }

    /// <summary>
    /// The queue is rebuilt from the entries held in _progressData rather than from every level
    /// order, so only orders that have an entry are written. After a non-guest Initialize, that is
    /// every order.
    /// </summary>
    void handleSaveStatsComplete(bool success) {

        if (success) {
            _levelOrderQueue.Clear();
            for (int i = 0; i < _progressData.Count; i++) {
                _levelOrderQueue.Enqueue(_progressData[i].levelOrder);
            }
            saveProgress();
        } else if (_saveRetriesLeft > 0) {
            Debug.LogWarning("Error saving stats for " + _user.niceName + ". Will retry...");
            _callDelayer.DelayCall(saveStats, SAVE_RETRY_DELAY);
            _saveRetriesLeft--;
        } else {
            Debug.LogError("Error saving stats for " + _user.niceName + ". Giving up...");
            saveDone(false);
        }         
        
    }

    void saveStats() {

        // The stat array is refreshed before the guest check, so the array matches the live totals
        // even when nothing is written.
        setStats();

        if (_user.isGuest) {
            handleSaveStatsComplete(true);
        } else if (tinyAPI.Platform.host == tinyAPI.Platform.XboxOne) {
            return;
        } else if (tinyAPI.Platform.target == tinyAPI.Platform.Steam) {
            // Starts as false, so an uninitialized Steam counts as a failed write and consumes a
            // retry.
            bool success = false;
            if (SteamManager.Initialized) {
                success = PlatformTools.SteamCloudWriteBytes(_floatStatsKey, ArraySerializer.FloatArrayToBytes(_floatStats));
            }
            handleSaveStatsComplete(success);
        } else {
            bool success = true;
            try {
                PlayerPrefs.SetString(_floatStatsKey, ArraySerializer.FloatArrayToString(_floatStats));
            } catch {
                success = false;
            }
            handleSaveStatsComplete(success);
        }        

    }

    /// <summary>
    /// A one-shot handler: it unsubscribes itself first, so a later Initialize does not trigger
    /// another save.
    /// </summary>
    void saveOnInitialized(User user, bool success) {
      
        onInitialized -= saveOnInitialized;

        if (success) {
            saveAll();
        } else {
            Debug.LogError("Failed to initialize so cannot save!");
        }
        
    }

    /// <summary>
    /// Three cases. When initialized and idle, a save starts with a fresh retry budget. When
    /// initialized and already saving, the request is dropped. When not initialized, Initialize
    /// runs and the save follows on success. If a load is already running, Initialize does nothing,
    /// but the handler still fires when that load ends.
    /// </summary>
    void saveAll() {

        if (_isInitialized && !_isSaving) {

            _isSaving = true;
            _saveRetriesLeft  = SAVE_RETRY_COUNT;
            saveStats();

        } else if (!_isInitialized) {

            onInitialized += saveOnInitialized;
            Initialize();

        }

    }

    /// <summary>
    /// Counts only scenes that belong to the given order and are completable, splitting bonus from
    /// normal levels. Example: 10 normal (5 done), 2 bonus (1 done), 10 counted hats (4 collected).
    /// gameProgress is first 6/12 = 0.5, levelsProgress 5/10 = 0.5, hatsProgress 0.4. The final
    /// gameProgress is 0.5 * 0.8 + 0.4 * 0.2 = 0.48.
    /// </summary>
    void updateGameProgress(LevelOrderManager.LevelOrder levelOrder) {

        int numLevels      = 0;
        int numBonusLevels = 0;
        int numLevelsCompleted      = 0;
        int numBonusLevelsCompleted = 0;

        // The bound comes from sceneCompletable while the names come from sceneNames, so
        // sceneNames needs at least as many entries as sceneCompletable.
        for (int i = 0; i < _sceneManager.sceneCompletable.Length; i++) {

            string levelName = _sceneManager.sceneNames[i];

            bool isLevelOrder = _levelOrderManager.GetIndexesByName(levelName, levelOrder).Length > 0;

            if (!isLevelOrder || !_sceneManager.Completable(levelName)) {
                continue;
            }

            // count bonus levels separately
            if (_sceneManager.isBonus(levelName)) {
                numBonusLevels++;
                if (LevelCompleted(levelOrder, levelName)) { numBonusLevelsCompleted++;   }   
            }  
            else {
                numLevels++;
                if (LevelCompleted(levelOrder, levelName)) { numLevelsCompleted++;   }
            }
                
        }

        // MIN_HAT_NUM is left out of both the count and the loop, matching HatCollected, which
        // reports it as collected without storing it.
        int numHats      = HatsManager.MAX_HAT_NUM - HatsManager.MIN_HAT_NUM;
        int numHatsCollected = 0;

        for (int i = HatsManager.MIN_HAT_NUM + 1; i <= HatsManager.MAX_HAT_NUM; i++) {
            if (HatCollected(levelOrder, i)) { numHatsCollected++; }
        }

        // Bonus levels count toward gameProgress but not toward levelsProgress; with no normal
        // levels, both become 0.
        _gameProgress     = numLevels > 0 ? (float)(numLevelsCompleted + numBonusLevelsCompleted) / (float)(numLevels + numBonusLevels) : 0;
        _levelsProgress   = numLevels > 0 ? (float)numLevelsCompleted / (float)numLevels : 0;
        _hatsProgress          = numHats > 0 ? (float)numHatsCollected / (float)numHats : 0;
        _gameProgress          = (_gameProgress * COMPLETED_LEVELS_WEIGHT) + (_hatsProgress * COLLECTED_HATS_WEIGHT);

        if (onUpdated != null) {
            onUpdated(_user);
        }

    }

    void unlockAchievements(Player player, Hero hero, string levelName, UserAchievement.LevelAchievementData achievementData) {

        for (int i = 0; i < _achievements.Count; i++) {
            _achievements[i].LevelUpdate(player, hero, levelName, achievementData);
        }

    }

    /// <summary>
    /// Cancels leftover retries and acts only once per Initialize, because _isInitializing is
    /// cleared here. Progress is recomputed even on failure, from whatever was loaded, before
    /// listeners hear the result.
    /// </summary>
    void initializeDone(bool success) {
        _callDelayer.Cancel();
        if (!_isInitialized && _isInitializing) {
            _isInitialized     = success;
            _isInitializing    = false;
            updateGameProgress(_levelOrderForGameProgress);
            if (onInitialized != null) {
                onInitialized(_user, success);
            }
        }
    }

    /// <summary>
    /// A non-guest queues every LevelOrder value in enum order. A guest queues none, so a guest
    /// starts with empty data and can still complete initialization.
    /// </summary>
    public void Initialize() {

        if (!_isInitialized && !_isInitializing) {

            _isInitializing        = true;
            _initializeRetriesLeft = INITIALIZE_RETRY_COUNT;
            _levelOrderQueue.Clear();

            if (!_user.isGuest) {
                foreach (LevelOrderManager.LevelOrder en in Enum.GetValues(typeof(LevelOrderManager.LevelOrder))) {
                    _levelOrderQueue.Enqueue(en);
                }
            }

            if (_user.isGuest) {
                loadAll();
            } else if (tinyAPI.Platform.host != tinyAPI.Platform.XboxOne) {
                loadAll();
            }
        }
    }

    /// <summary>
    /// onSaved is raised only if a save was running, so a completion arriving after Reset is
    /// ignored.
    /// </summary>
    void saveDone(bool success) {
        _callDelayer.Cancel();
        if (_isSaving) {
            _isSaving     = false;
            if (onSaved != null) {
                onSaved(_user, success);
            }
        }
    }

    public void Save() {
        saveAll();
    }

    public void Check() {
    }

    /// <summary>
    /// Counts the current level order's stored list, creating an empty entry for that order if none
    /// exists.
    /// </summary>
    public int TotalLevelsCompleted() {
        UserProgressData progressData = getProgressData(_levelOrderManager.levelOrder);
        return progressData.completedLevels.Count;
    }

    /// <summary>
    /// Unlike getProgressData, this adds no entry: an order that has no entry reports false. The
    /// first matching entry decides, since each order appears at most once.
    /// </summary>
    public bool LevelCompleted(LevelOrderManager.LevelOrder levelOrder, string levelName) {

        for (int i = 0; i < _progressData.Count; i++) {

            if (_progressData[i].levelOrder != levelOrder) {
                continue;
            }

            return _progressData[i].completedLevels.IndexOf(levelName) >= 0;

        }

        return false;

    }

    public bool LevelCompleted(string levelName) {
        return LevelCompleted(_levelOrderManager.levelOrder, levelName);
    }

    public bool LevelCompleted() {
        return LevelCompleted(_sceneManager.GetCurrentLevelName());
    }

    /// <summary>
    /// Ignored when the player belongs to another user or the level is not completable. completed
    /// true adds the name once, and false removes it. Passing false for updateProgress skips the
    /// recompute and the save so that bulk callers can do both once. The event fires on every
    /// completed call, even if the level was already marked.
    /// </summary>
    public void LevelCompleted(Player player, Hero hero, string levelName, bool completed, UserAchievement.LevelAchievementData achievementData, bool updateProgress = true) {

        if (player.user != _user || !_sceneManager.Completable(levelName)) {
            return;
        }

        LevelOrderManager.LevelOrder current = _levelOrderManager.levelOrder;
        UserProgressData progressData = getProgressData(current);

        if (progressData.completedLevels.Contains(levelName)) {
            if (!completed) {
                progressData.completedLevels.Remove(levelName);
            }
        } else if (completed) {
            progressData.completedLevels.Add(levelName);
        }

        if (updateProgress) {
            if (current == _levelOrderForGameProgress) {
                updateGameProgress(current);
            }
            saveAll();
        }

        if (completed && onLevelCompleted != null) {
            onLevelCompleted(_user, player, hero, levelName, achievementData);
        }

    }



    /// <summary>
    /// Counts only stored hat numbers, so the MIN_HAT_NUM hat, which HatCollected reports as
    /// collected, is not counted unless it was stored.
    /// </summary>
    public int TotalHatsCollected() {
        UserProgressData progressData = getProgressData(_levelOrderManager.levelOrder);
        return progressData.collectedHats.Count;
    }

    /// <summary>
    /// MIN_HAT_NUM is reported as collected for every order; other numbers are looked up, and the
    /// lookup adds an empty entry for the order if none exists.
    /// </summary>
    public bool HatCollected(LevelOrderManager.LevelOrder levelOrder, int hatNum) {
        UserProgressData progressData = getProgressData(levelOrder);
        return hatNum == HatsManager.MIN_HAT_NUM || progressData.collectedHats.Contains(hatNum);
    }

    public bool HatCollected(int hatNum) {
        return HatCollected(_levelOrderManager.levelOrder, hatNum);
    }

    /// <summary>
    /// Same add-or-remove toggle as the level version, but without the user or completable checks
    /// and without raising an event.
    /// </summary>
    public void HatCollected(Player player, Hero hero, int hatNum, bool collected, bool updateProgress = true) {

        UserProgressData progressData = getProgressData(_levelOrderManager.levelOrder);
        LevelOrderManager.LevelOrder current = _levelOrderManager.levelOrder;

        if (progressData.collectedHats.Contains(hatNum)) {
            if (!collected) {
                progressData.collectedHats.Remove(hatNum);
            }
        } else if (collected) {
            progressData.collectedHats.Add(hatNum);
        }

        if (updateProgress) {
            if (current == _levelOrderForGameProgress) {
                updateGameProgress(current);
            }
            saveAll();
        }

    }

    /// <summary>
    /// Marks every completable level of the current order without a per-level save; when completed
    /// is true, onLevelCompleted still fires for each level, with null hero and null achievement
    /// data.
    /// </summary>
    void allLevelsCompleted(Player player, bool completed) {

        for (int i = 0; i < _sceneManager.sceneCompletable.Length; i++) {

            string levelName = _sceneManager.sceneNames[i];

            bool isLevelOrder = _levelOrderManager.GetIndexesByName(levelName, _levelOrderManager.levelOrder).Length > 0;

            if (!isLevelOrder || !_sceneManager.Completable(levelName)) {
                continue;
            }

            LevelCompleted(player, null, levelName, completed, null, false);
                
        }

    }

    /// <summary>
    /// Starts after MIN_HAT_NUM, matching the range that updateGameProgress counts.
    /// </summary>
    void allHatsCollected(Player player, bool collected) {

        for (int i = HatsManager.MIN_HAT_NUM + 1; i <= HatsManager.MAX_HAT_NUM; i++) {
            HatCollected(player, null, i, collected, false);
        }

    }

    /// <summary>
    /// The bulk helpers defer their work, so progress is recomputed and saved once at the end.
    /// </summary>
    public void UnlockAllLevelsAndHats(Player player) {

        allLevelsCompleted(player, true);
        allHatsCollected(player, true);

        updateGameProgress(_levelOrderForGameProgress);
        saveAll();

    }

    /// <summary>
    /// clearData then discards all entries and zeroes the stats. The recompute then recreates only
    /// the game-progress order's entry, through HatCollected, so the save writes that order's empty
    /// lists plus the zeroed stats.
    /// </summary>
    public void Wipe(Player player) {

        allLevelsCompleted(player, false);
        allHatsCollected(player, false);

        clearData();

        updateGameProgress(_levelOrderForGameProgress);
        saveAll();

    }
   
    /// <summary>
    /// The null check covers calls before Awake has created the delayer. Listeners stay subscribed,
    /// and because the flags are cleared, the next Initialize reloads from storage.
    /// </summary>
    public void Reset() {

        if (_callDelayer != null) {
            _callDelayer.Cancel();
        }

        _isInitialized     = false;
        _isInitializing    = false;
        _isSaving          = false;

        clearData();

    }

    /// <summary>
    /// Achievement updates are only passed on while the current level order equals the one captured
    /// in Awake.
    /// </summary>
    public void UnlockAchievements(Player player, Hero hero, string levelName, UserAchievement.LevelAchievementData achievementData) {

        if (_levelOrderManager.levelOrder != _levelOrderForAchievements) {
            return;
        }

        unlockAchievements(player, hero,levelName, achievementData);

    }

}

/// <summary>
/// Holds one level order's completed scene names and collected hat numbers. Load and Save run
/// synchronously and report through onLoadCompleted and onSaveCompleted, which UserProgress chains
/// into its load and save sequences.
/// </summary>
public class UserProgressData {

    /// <summary>
    /// The legacy save lives under this separate name and is recognized only when its text starts
    /// with the marker below.
    /// </summary>
    private const string STEAM_SAVE_OLD_NAME = "NoTimeSave";
    private const string STEAM_SAVE_OLD_MARKER = "new Save!";
    /// <summary>
    /// Parallel to STEAM_SAVE_NEW_WORLDS: entry i here names the world whose scene-name prefix is
    /// entry i there, e.g. "wo1" pairs with "01".
    /// </summary>
    private readonly string[] STEAM_SAVE_OLD_WORLDS = new string[] {"wo1", "wo2", "wo3", "wo4", "wo5", "wo6", "wo7", "woA", "woU", "wo8", "wo9", "wo10", "wo11", "woRUN", "wo12", "wo13"};
    private readonly string[] STEAM_SAVE_NEW_WORLDS = new string[] {"01", "02", "03", "04", "05", "06", "07", "08", "09", "10", "11", "12", "13", "14", "15", "16"};

    public delegate void ProgressDataEventDelegate(UserProgressData progressData, bool success);

    public event ProgressDataEventDelegate onLoadCompleted;
    public event ProgressDataEventDelegate onSaveCompleted;

    /// <summary>
    /// Base keys; the constructor appends the level order, plus the user id off Steam and Xbox One.
    /// </summary>
    string                     _completedLevelsKey  = "completedLevels";
    string                     _collectedHatsKey    = "collectedHats";

    public LevelOrderManager.LevelOrder levelOrder;            
    public List<string>        completedLevels;
    public List<int>           collectedHats;
  
    LevelOrderManager          _levelOrderManager;
    UserProgress               _userProgress;
    SceneManager               _sceneManager;

    public UserProgressData(LevelOrderManager.LevelOrder levelOrder, LevelOrderManager levelOrderManager, UserProgress userProgress, SceneManager sceneManager) {
        this.levelOrder = levelOrder;

        if (tinyAPI.Platform.host == tinyAPI.Platform.XboxOne || tinyAPI.Platform.target == tinyAPI.Platform.Steam) {
            // Example for the Story order: "completedLevels-Story" here, and
            // "completedLevels-42-Story" in the PlayerPrefs branch for user id 42.
            _completedLevelsKey  = _completedLevelsKey + "-" + levelOrder.ToString();
            _collectedHatsKey    = _collectedHatsKey + "-" + levelOrder.ToString();
        } else {
            _completedLevelsKey   = _completedLevelsKey + "-" + userProgress.user.id + "-" + levelOrder.ToString();
            _collectedHatsKey     = _collectedHatsKey + "-" + userProgress.user.id + "-" + levelOrder.ToString();
        }

        _levelOrderManager   = levelOrderManager;
        _userProgress = userProgress;
        _sceneManager = sceneManager;
        initData();
    }

    void initData() {
        completedLevels   = new List<string>();
        collectedHats     = new List<int>();
    }

    /// <summary>
    /// Raised for every Save outcome; UserProgress removes its handler on each result, so each Save
    /// reaches it once.
    /// </summary>
    void saveDone(bool success) {
        if (onSaveCompleted != null) {
            onSaveCompleted(this, success);
        }
    }

    void handleSaveComplete(bool success) {
        saveDone(success);
    }

    /// <summary>
    /// Guests report success without writing. On Steam, both writes must succeed, and &amp;&amp;
    /// skips the hats write if the levels write fails. In PlayerPrefs the values are only set here;
    /// UserProgress.saveProgress flushes them once every order is done.
    /// </summary>
    public void Save() {

        if (_userProgress.user.isGuest) {
            handleSaveComplete(true);
        } else if (tinyAPI.Platform.host == tinyAPI.Platform.XboxOne) {
            return;
        } else if (tinyAPI.Platform.target == tinyAPI.Platform.Steam) {
            bool success = false;
            if (SteamManager.Initialized) {
                success = PlatformTools.SteamCloudWriteBytes(_completedLevelsKey, ArraySerializer.StringArrayToBytes(completedLevels.ToArray())) && PlatformTools.SteamCloudWriteBytes(_collectedHatsKey, ArraySerializer.IntArrayToBytes(collectedHats.ToArray()));
            }
            handleSaveComplete(success);
        } else {            
            bool success = true;
            try {
                PlayerPrefs.SetString(_completedLevelsKey, ArraySerializer.StringArrayToString(completedLevels.ToArray()));
                PlayerPrefs.SetString(_collectedHatsKey, ArraySerializer.IntArrayToString(collectedHats.ToArray()));
            } catch {
                success = false;
            }
            handleSaveComplete(success);
        }

    }

    void loadDone(bool success) {
        if (onLoadCompleted != null) {
            onLoadCompleted(this, success);
        }
    }

    /// <summary>
    /// Merges into the current lists rather than replacing them. A level name is kept only if it is
    /// completable, not a duplicate and present in sceneNames; a hat only if it lies within
    /// MIN_HAT_NUM..MAX_HAT_NUM and is not a duplicate. The result is always reported as success.
    /// </summary>
    void handleLoadComplete(string[] completedLevelsData, int[] collectedHatsData) {

        if (completedLevelsData.Length > 0) {

            for (int i = 0; i < completedLevelsData.Length; i++) {
                
                bool found = false;

                if (_sceneManager.Completable(completedLevelsData[i]) && !completedLevels.Contains(completedLevelsData[i])) {
                    
                    for (int j = 0; j < _sceneManager.sceneNames.Length; j++) {

                        if (completedLevelsData[i] == _sceneManager.sceneNames[j]) {
                            completedLevels.Add(completedLevelsData[i]);
                            found = true;
                            break;                            
                        }

                    }

                    if (!found) {
                        // The name is simply not added, so the next Save writes the list without
                        // it.
                        Debug.Log(completedLevelsData[i] + " not found in scene index; removing from completed levels!");
                    }

                }

            }

        }

        if (collectedHatsData.Length > 0) {

            for (int i = 0; i < collectedHatsData.Length; i++) {
                
                int hatNum = collectedHatsData[i];
                
                if (hatNum >= HatsManager.MIN_HAT_NUM &&  hatNum <= HatsManager.MAX_HAT_NUM && !collectedHats.Contains(hatNum)) {
                    collectedHats.Add(hatNum);
                }

            }

        }       

        loadDone(true);                     

    }

    bool detectOldSaveData(string oldData) {

        return oldData.StartsWith(STEAM_SAVE_OLD_MARKER);

    }

    /// <summary>
    /// The appended "-" makes a code match only names whose prefix ends exactly there; e.g. "03"
    /// keeps names starting "03-" that are in this order and completable.
    /// </summary>
    string[] getLevelsByWorld(string world) {

        List<string> worldCompleted = new List<string>();
        world += "-";

        for (int i = 0; i < _sceneManager.sceneCompletable.Length; i++) {

            string levelName = _sceneManager.sceneNames[i];

            if (!levelName.StartsWith(world) || _levelOrderManager.GetIndexesByName(levelName, levelOrder).Length <= 0 || !_sceneManager.Completable(levelName)) {
                continue;
            }

            worldCompleted.Add(levelName);
                
        }

        return worldCompleted.ToArray();

    }

    /// <summary>
    /// An unknown old world code yields an empty array, so it marks nothing as completed.
    /// </summary>
    string[] getLevelsByOldWorld(string oldWorld) {

        string value = null;

        for (int i = 0; i < STEAM_SAVE_OLD_WORLDS.Length; i++) {
            if (oldWorld == STEAM_SAVE_OLD_WORLDS[i]) {
                value = STEAM_SAVE_NEW_WORLDS[i];
                break;
            }
        }

        if (value != null) {
            return getLevelsByWorld(value);
        }

        return new string[0];

    }

    /// <summary>
    /// The legacy data records progress only per world, so a world code found anywhere in the text
    /// marks every completable level of that world in this order as completed.
    /// </summary>
    string[] convertOldCompletedLevels(string oldData) {

        List<string> completedLevels = new List<string>();

        if (detectOldSaveData(oldData)) {

            Debug.LogWarning("Reading and parsing old Steam save data for completed levels: " + oldData);

            for (int i = 0; i < STEAM_SAVE_OLD_WORLDS.Length; i++) {
                if (oldData.Contains(STEAM_SAVE_OLD_WORLDS[i])) {
                    completedLevels.AddRange(getLevelsByOldWorld(STEAM_SAVE_OLD_WORLDS[i]));
                }
            }

        }

        return completedLevels.ToArray();

    }

    /// <summary>
    /// The pattern requires a non-digit or the end of the text after the number, so "h12" marks hat
    /// 12 only and not hat 1. Unlike the other hat loops, this one includes MIN_HAT_NUM.
    /// </summary>
    int[] convertOldCollectedHats(string oldData) {

        List<int> collectedHats = new List<int>();

        if (detectOldSaveData(oldData)) {

            Debug.LogWarning("Reading and parsing old Steam save data for collected hats: " + oldData);

            for (int i = HatsManager.MIN_HAT_NUM; i <= HatsManager.MAX_HAT_NUM; i++) {

                System.Text.RegularExpressions.Regex checker = new System.Text.RegularExpressions.Regex("h" + i.ToString() + "([^0-9]|$)");

                if (checker.IsMatch(oldData)) {
                    collectedHats.Add(i);
                }

            }

        }

        return collectedHats.ToArray();

    }

    /// <summary>
    /// index selects the output: 0 for levels, 1 for hats. A current-format file wins outright.
    /// Without one, only the Story order falls back to the legacy file, and a file without the
    /// marker leaves the output unchanged. Both calls read the same legacy file, each for its own
    /// half.
    /// </summary>
    void steamLoadData(string fileName, string fileNameOld, int index, ref string[] completedLevelsData, ref int[] collectedHatsData) {

        byte[] data = PlatformTools.SteamCloudReadBytes(fileName);

        if (data != null) {

            switch (index) {
            case  0:
                completedLevelsData = ArraySerializer.BytesToStringArray(data);
                break;
            case  1:
                collectedHatsData = ArraySerializer.BytesToIntArray(data);
                break;
            }

            return;                    

        }             

        // if we cant find the committed save, convert old data and copy
        if (levelOrder != LevelOrderManager.LevelOrder.Story) {
            return;
        }

        data = PlatformTools.SteamCloudReadBytes(fileNameOld);

        if (data != null) {

            string oldData = System.Text.Encoding.ASCII.GetString(data);

            if(!detectOldSaveData(oldData)) {
                return;
            }

            switch (index) {
            case  0:
                completedLevelsData = convertOldCompletedLevels(oldData);
                break;
            case  1:
                collectedHatsData = convertOldCollectedHats(oldData);
                break;
            }


        }

    }

    /// <summary>
    /// Both arrays start empty, so missing data loads as empty lists. Steam being uninitialized and
    /// PlayerPrefs parse exceptions report failure, which UserProgress retries. Events fire before
    /// Load returns.
    /// </summary>
    public void Load() {

        string[] completedLevelsData = new string[0];
        int[] collectedHatsData      = new int[0];

        if (_userProgress.user.isGuest) {
            handleLoadComplete(completedLevelsData, collectedHatsData);
        } else if (tinyAPI.Platform.host == tinyAPI.Platform.XboxOne) {
            return;
        } else if (tinyAPI.Platform.target == tinyAPI.Platform.Steam) {
            if (SteamManager.Initialized) {
                steamLoadData(_completedLevelsKey, STEAM_SAVE_OLD_NAME, 0, ref completedLevelsData, ref collectedHatsData);
                steamLoadData(_collectedHatsKey, STEAM_SAVE_OLD_NAME, 1, ref completedLevelsData, ref collectedHatsData);
                handleLoadComplete(completedLevelsData, collectedHatsData);
            } else {
                loadDone(false);
            }
        } else {
            bool success = true;
            try {
                completedLevelsData = ArraySerializer.StringToStringArray(PlayerPrefs.GetString(_completedLevelsKey));
                collectedHatsData = ArraySerializer.StringToIntArray(PlayerPrefs.GetString(_collectedHatsKey));
            } catch {
                success = false;
            }
            if (success) {
                handleLoadComplete(completedLevelsData, collectedHatsData);
            } else {
                loadDone(false);
            }
        }

    }

}
